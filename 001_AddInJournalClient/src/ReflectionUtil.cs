using System;
using System.Reflection;

namespace AddInJournalClient
{
    /// <summary>
    /// Utilities class to help use reflection.
    /// </summary>
    public class ReflectionUtil
    {
        /// <summary>
        /// Includes both Instance and Static, so the helpers below also reach static members
        /// through the same call.
        /// </summary>
        static readonly BindingFlags s_privateFlag = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// getter flag works on private fields and public fields
        /// </summary>
        static readonly BindingFlags s_getPropertyFlag = BindingFlags.GetField | BindingFlags.GetProperty | s_privateFlag;

        /// <summary>
        /// setter flag works on private fields and public fields.
        /// </summary>
        static readonly BindingFlags s_setPropertyFlag = BindingFlags.SetField | BindingFlags.SetProperty | s_privateFlag;

        /// <summary>
        /// Invoke flag works on private and public methods.
        /// </summary>
        static readonly BindingFlags s_invokeMethodFlag = BindingFlags.InvokeMethod | s_privateFlag;

        /// <summary>        
        /// Get the value of property or field, default use object's type. 
        /// You can specify the object type explicitly.
        /// The private fileds or properties can be access.
        /// </summary>
        ///<param name="target">
        /// The target is a reference pointing to an object.
        /// </param>
        ///<param name="propetyName">
        /// The name of the property or field, allow to specify the nested property or field.
        /// such as "property1.property2.property3".
        /// </param>
        /// <returns>
        /// Property or a field value 
        /// </returns>
        public static object GetProperty(object target, string propetyName)
        {
            // Only the first dot is split off here. The rest of the path is resolved by the
            // recursive call against the runtime type of the intermediate value, e.g. "a.b.c"
            // reads a, then "b.c" on a's value.
            int index = propetyName.IndexOf(".");
            Type type = target.GetType();
            if (0 > index)
            {
                // GetField together with GetProperty lets one name match either a field or a
                // property. A missing member throws MissingMemberException.
                return type.InvokeMember(propetyName, s_getPropertyFlag, null, target, null);
            }
            else
            {
                string currentProperty = propetyName.Substring(0, index);
                string subProperty = propetyName.Substring(index + 1);

                // If an intermediate value is null, the recursive call throws
                // NullReferenceException on target.GetType().
                return GetProperty(
                    type.InvokeMember(currentProperty, s_getPropertyFlag, null, target, null),
                    subProperty);
            }
        }

        /// <summary>
        /// Get the property of the object. Specify the object type explicitly.
        /// The private property or field can be access.
        /// </summary>
        /// <param name="type">
        /// Specify the object type.
        /// </param>
        /// <param name="target">
        /// The target is a reference pointing to an object
        /// </param>
        /// <param name="propetyName">
        /// The name of the property or field, allow to specify the nested property or field.
        /// such as "property1.property2.property3".property
        /// </param>
        /// <returns>
        /// Property or a field value 
        /// </returns>
        public static object GetProperty(Type type, object target, string propetyName)
        {
            // Only the first segment uses the explicit type. Later segments fall back to the
            // overload that uses the runtime type of each intermediate value.
            int index = propetyName.IndexOf(".");
            
            if (0 > index)
            {                
                return type.InvokeMember(propetyName, s_getPropertyFlag, null, target, null);
            }
            else
            {
                string currentProperty = propetyName.Substring(0, index);
                string subProperty = propetyName.Substring(index + 1);

                // For a static member, target may be null on this first segment, because the
                // explicit type is used to look it up.
                return GetProperty(
                    type.InvokeMember(currentProperty, s_getPropertyFlag, null, target, null), 
                    subProperty);
            }            
        }

        /// <summary>
        /// Get the property of the object. Specify the object type explicitly.
        /// The private property or field can be access.
        /// </summary>
        /// <typeparam name="T">
        /// Specify the object type.
        /// </typeparam>
        /// <param name="target">
        /// The target is a reference pointing to an object
        /// </param>
        /// <param name="propetyName">
        /// The name of the property or field, allow to specify the nested property or field.
        /// such as "property1.property2.property3".property
        /// </param>
        /// <returns>
        /// Property or a field value 
        /// </returns>
        public static object GetProperty<T>(object target, string propetyName)
        {
            return GetProperty(typeof(T), target, propetyName);
        }

        /// <summary>
        /// Set the property of the object. Set the value of property or field, default use object's type.
        /// You can specify the object type explicitly.
        /// The private properties or fields can be access.
        /// </summary>
        /// <param name="target">
        /// The target is a reference pointing to an object
        /// </param>
        /// <param name="propetyName">
        /// The name of the property or field, recursivly supported
        /// </param>
        /// <param name="newValue">
        /// New value which will be set into property or field
        /// </param>
        public static void SetProperty(object target, string propetyName, object newValue)
        {
            int index = propetyName.IndexOf(".");
            Type type = target.GetType();

            // Only the last segment is set. Earlier segments are read, so a value-type
            // intermediate is set on a boxed copy, and the change is not seen on the owner.
            if (0 > index)
            {
                object[] args = new object[1] { newValue };                
                type.InvokeMember(propetyName, s_setPropertyFlag, null, target, args);
            }
            else
            {
                string currentProperty = propetyName.Substring(0, index);
                string subProperty = propetyName.Substring(index + 1);

                // The intermediate is fetched with the getter flags, not the setter flags.
                SetProperty(
                    type.InvokeMember(currentProperty, s_getPropertyFlag, null, target, null), 
                    subProperty, 
                    newValue);
            }
        }

        /// <summary>
        /// Set the property of the object. Specify the object type explicitly.
        /// The private properties or fields can be access.
        /// </summary>
        /// <param name="type">
        /// Specify the object type.
        /// </param>
        /// <param name="target">
        /// The target is a reference pointing to an object
        /// </param>
        /// <param name="propetyName">
        /// The name of the property or field, recursivly supported.
        /// </param>
        /// <param name="newValue">
        /// New value which will be set into property or field
        /// </param>
        public static void SetProperty(Type type, object target, string propetyName, object newValue)
        {
            // As in the get overload, only the first segment is resolved against the explicit
            // type.
            int index = propetyName.IndexOf(".");

            if (0 > index)
            {
                object[] args = new object[1] { newValue };
                type.InvokeMember(propetyName, s_setPropertyFlag, null, target, args);
            }
            else
            {
                string currentProperty = propetyName.Substring(0, index);
                string subProperty = propetyName.Substring(index + 1);

                SetProperty(
                    type.InvokeMember(currentProperty, s_getPropertyFlag, null, target, null),
                    subProperty,
                    newValue);
            }
        }

        /// <summary>
        /// Set the property of the object. Specify the object type explicitly.
        /// The private properties or fields can be access.
        /// </summary>
        /// <typeparam name="T">
        /// Specify the object type.
        /// </typeparam>
        /// <param name="target">
        /// The target is a reference pointing to an object
        /// </param>
        /// <param name="propetyName">
        /// The name of the property or field, recursivly supported.
        /// </param>
        /// <param name="newValue">
        /// New value which will be set into property or field
        /// </param>
        public static void SetProperty<T>(object target, string propetyName, object newValue)
        {
            SetProperty(typeof(T), target, propetyName, newValue);
        }

        /// <summary>
        /// Invoke method with specified paramenters
        /// </summary>
        /// <param name="target">
        /// The target is a reference pointing to an object.
        /// </param>
        /// <param name="methodName">
        /// Mehtod name need to be invoked.
        /// </param>
        /// <param name="args">
        /// Parameters need to pass to method.
        /// </param>
        /// <returns>
        /// The return value of invoking.
        /// </returns>
        public static object Invoke(object target, string methodName, params object[] args)
        {
            // Told the CLR which type's method needs to be invoked. 
            // The CLR first checks this type's method. If the type does not define this method, 
            // then the CLR checks the base type. And this procedure does not stop until it finds a match.      
            Type type = target.GetType();            
            // Overloads are chosen by matching the runtime types of args. A null argument can make
            // the match ambiguous, and that throws.
            return type.InvokeMember(methodName, s_invokeMethodFlag, null, target, args);            
        }

        /// <summary>
        /// Invoke method with specified paramenters. Specify the object type explicitly.
        /// </summary>
        /// <param name="target">
        /// The target is a reference pointing to an object
        /// </param>
        /// <param name="methodName">
        /// Mehtod name need to be invoked.
        /// </param>
        /// <param name="args">
        /// Parameters need to pass to method.
        /// </param>
        /// <returns>
        /// The return value of invoking.
        /// </returns>        
        public static object Invoke(Type type, object target, string methodName, params object[] args)
        {
            // An explicit type allows calling a base-class member that a derived type hides, or a
            // static method with a null target.
            return type.InvokeMember(methodName, s_invokeMethodFlag, null, target, args);
        }

        /// <summary>
        /// Invoke method with specified paramenters. Specify the object type explicitly.
        /// </summary>
        /// <typeparam name="T">
        /// Specify the object type.
        /// </typeparam>
        /// <param name="target">
        /// The target is a reference pointing to an object.
        /// </param>
        /// <param name="methodName">
        /// Mehtod name need to be invoked.
        /// </param>
        /// <param name="args">
        /// Parameters need to pass to method.
        /// </param>
        /// <returns>
        /// The return value of invoking.
        /// </returns>        
        public static object Invoke<T>(object target, string methodName, params object[] args)
        {
            return typeof(T).InvokeMember(methodName, s_invokeMethodFlag, null, target, args);
        }
    }
}
