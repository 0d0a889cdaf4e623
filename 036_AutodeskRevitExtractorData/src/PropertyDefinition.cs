/*
 * Describes a property by name, display name, category and integer flags. The copy constructor
 * copies all four fields, giving an independent definition because they are strings and an int.
 */
namespace Autodesk.RevitExtractor.Data
{
    public class PropertyDefinition
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Category { get; set; }

        public int Flags { get; set; }

        private PropertyDefinition() { }

        public PropertyDefinition(string name, string displayName, string category, int flags)
        {
            Name = name;
            DisplayName = displayName;
            Category = category;
            Flags = flags;
        }

        public PropertyDefinition(PropertyDefinition other)
        {
            Name = other.Name;
            DisplayName = other.DisplayName;
            Category = other.Category;
            Flags = other.Flags;
        }

        /// <summary>
        /// Built with the private constructor, so all strings are null and Flags is 0.
        /// InvalidProperty uses this shared object.
        /// </summary>
        public static PropertyDefinition Invalid = new PropertyDefinition();
    }
}
