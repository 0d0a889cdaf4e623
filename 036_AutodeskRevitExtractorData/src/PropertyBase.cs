/*
 * Defines typed property values that all carry a PropertyDefinition held by the abstract base.
 * Each subclass adds a Value of its own type. DoubleProperty also stores a unit and precision, and
 * StringProperty a hyperlink flag. InvalidProperty is a single shared instance built on
 * PropertyDefinition.Invalid.
 */
using Newtonsoft.Json;

namespace Autodesk.RevitExtractor.Data
{
    /// <summary>
    /// Each Property has a Definition and Value.
    /// PropertyBase contains the Definition but derived classes contain the value as the value will vary depending
    /// on the type of Property.
    /// </summary>
    public abstract class PropertyBase
    {
        /// <summary>
        /// Set once in the constructor and never reassigned. The definition object is stored by
        /// reference, so properties built from the same definition see any change to it.
        /// </summary>
        public PropertyDefinition Definition { get; }

        public PropertyBase(PropertyDefinition definition)
        {
            Definition = definition;
        }
    }

    public class InvalidProperty : PropertyBase
    {
        /// <summary>
        /// The private constructor means the static Property below is the only instance.
        /// </summary>
        private InvalidProperty() : base(PropertyDefinition.Invalid) { }

        /// <summary>
        /// Since there is just this one instance, callers can test for it by reference.
        /// </summary>
        public static InvalidProperty Property { get; } = new InvalidProperty();
    }

    public class BooleanProperty : PropertyBase
    {
        public bool Value { get; set; }

        public BooleanProperty(PropertyDefinition definition, bool value) : base(definition)
        {
            Value = value;
        }
    }

    public class IntegerProperty : PropertyBase
    {
        public int Value { get; set; }

        public IntegerProperty(PropertyDefinition definition, int value) : base(definition)
        {
            Value = value;
        }
    }

    public class DoubleProperty : PropertyBase
    {
        public string Unit { get; set; }

        public int Precision { get; set; }

        public double Value { get; set; }

        public DoubleProperty(PropertyDefinition definition, string unit, int precision, double value) : base(definition)
        {
            Unit = unit;
            Precision = precision;
            Value = value;
        }
    }

    public class StringProperty : PropertyBase
    {
        /// <summary>
        /// Not set by the constructor, so it stays false unless assigned afterwards.
        /// </summary>
        public bool IsHyperLink { get; set; }

        public string Value { get; set; }

        public StringProperty(PropertyDefinition definition, string value) : base(definition)
        {
            Value = value;
        }
    }
}
