namespace ExternalDataMgrUI.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource
    {

        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("ExternalDataMgrUI.Properties.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string String_Column_Count
        {
            get
            {
                return ResourceManager.GetString("String_Column_Count", resourceCulture);
            }
        }

        internal static string String_Column_File_Size
        {
            get
            {
                return ResourceManager.GetString("String_Column_File_Size", resourceCulture);
            }
        }

        internal static string String_Column_Local_Alias
        {
            get
            {
                return ResourceManager.GetString("String_Column_Local_Alias", resourceCulture);
            }
        }

        internal static string String_Column_Name
        {
            get
            {
                return ResourceManager.GetString("String_Column_Name", resourceCulture);
            }
        }

        internal static string String_Column_Path_Type
        {
            get
            {
                return ResourceManager.GetString("String_Column_Path_Type", resourceCulture);
            }
        }

        internal static string String_Column_Positions_Not_Saved
        {
            get
            {
                return ResourceManager.GetString("String_Column_Positions_Not_Saved", resourceCulture);
            }
        }

        internal static string String_Column_Reference_Type
        {
            get
            {
                return ResourceManager.GetString("String_Column_Reference_Type", resourceCulture);
            }
        }

        internal static string String_Column_Resolution
        {
            get
            {
                return ResourceManager.GetString("String_Column_Resolution", resourceCulture);
            }
        }

        internal static string String_Column_Saved_Path
        {
            get
            {
                return ResourceManager.GetString("String_Column_Saved_Path", resourceCulture);
            }
        }

        internal static string String_Column_Status
        {
            get
            {
                return ResourceManager.GetString("String_Column_Status", resourceCulture);
            }
        }

        internal static string String_Column_Version
        {
            get
            {
                return ResourceManager.GetString("String_Column_Version", resourceCulture);
            }
        }

        internal static string String_Path_Type_Absolute
        {
            get
            {
                return ResourceManager.GetString("String_Path_Type_Absolute", resourceCulture);
            }
        }

        internal static string String_Path_Type_Relative
        {
            get
            {
                return ResourceManager.GetString("String_Path_Type_Relative", resourceCulture);
            }
        }

        internal static string String_Reference_Type_Attachment
        {
            get
            {
                return ResourceManager.GetString("String_Reference_Type_Attachment", resourceCulture);
            }
        }

        internal static string String_Reference_Type_Overlay
        {
            get
            {
                return ResourceManager.GetString("String_Reference_Type_Overlay", resourceCulture);
            }
        }

        internal static string String_Tool_Add
        {
            get
            {
                return ResourceManager.GetString("String_Tool_Add", resourceCulture);
            }
        }

        internal static string String_Tool_ManageLinks
        {
            get
            {
                return ResourceManager.GetString("String_Tool_ManageLinks", resourceCulture);
            }
        }

        internal static string String_Hyperlink_Help
        {
            get
            {
                return ResourceManager.GetString("String_Hyperlink_Help", resourceCulture);
            }
        }
    }
}
