using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Newtonsoft.Json;

namespace UnifiedParameters.Interop
{
    /// <summary>
    /// The host object of the parameters page: the page reads what the host asks for through it and
    /// hands back the parameters the user picked. No class interface is generated, so the page
    /// reaches these methods by name.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public sealed class HostApp
    {
        /// <summary>The functions the page calls on window.HostApp.</summary>
        public static readonly IList<string> HostObjectFunctions = new[]
        {
            nameof(getOAuth2Token), nameof(getRevitProductInfo), nameof(getRequest), nameof(addParametersToProject), nameof(closeDialog), nameof(collectADPData),
        };

        // Kept as an object, so the host object loads where WPF is absent.
        private readonly object m_windowObject;
        private Views.EditParametersWindow m_window => (Views.EditParametersWindow)m_windowObject;
        private readonly Document m_document;
        private readonly ForgeTypeId m_requiredDataType;
        private readonly IList<ForgeTypeId> m_prohibitedDataTypes;
        private readonly ProjectParameterAccess m_projectParameters;
        private readonly IList<string> m_paramNames;
        private readonly bool m_requireCategoryBinding;
        private List<ParameterClosure> m_parametersToAdd = new List<ParameterClosure>();

        public HostApp(Views.EditParametersWindow window)
        {
            m_windowObject = window;
        }

        public HostApp(Views.EditParametersWindow window, Document doc, ForgeTypeId requiredDataType, ProjectParameterAccess projectParameters, IList<string> paramNames, bool requireCategoryBinding)
            : this(window, doc, projectParameters)
        {
            m_requiredDataType = requiredDataType;
            m_paramNames = paramNames;
            m_requireCategoryBinding = requireCategoryBinding;
        }

        public HostApp(Views.EditParametersWindow window, Document doc, IList<ForgeTypeId> prohibitedDataTypes, ProjectParameterAccess projectParameters, IList<string> paramNames, bool requireCategoryBinding)
            : this(window, doc, projectParameters)
        {
            m_prohibitedDataTypes = prohibitedDataTypes;
            m_paramNames = paramNames;
            m_requireCategoryBinding = requireCategoryBinding;
        }

        public HostApp(Views.EditParametersWindow window, Document doc, ProjectParameterAccess projectParameters)
            : this(window)
        {
            m_document = doc;
            m_projectParameters = projectParameters;
        }

        /// <summary>The signed-in user's token; an empty one throws back to the page.</summary>
        public string getOAuth2Token()
        {
            string token = Autodesk.Revit.AdWebServicesBase.GetInstance()?.GetOAuth2AccessToken();
            if (string.IsNullOrEmpty(token))
            {
                throw new Exception("GetOAuth2Token failed");
            }
            return token;
        }

        public string getRevitProductInfo()
        {
            return JsonConvert.SerializeObject(EApplication.ProductInfo);
        }

        /// <summary>
        /// What the host asks for: managing the project's parameters, or picking parameters of one
        /// data type, or of any data type but the prohibited ones, with the names already taken.
        /// </summary>
        public string getRequest()
        {
            return JsonConvert.SerializeObject(new
            {
                manage = m_paramNames == null,
                document = m_document?.Title,
                requiredDataType = m_requiredDataType?.TypeId,
                prohibitedDataTypes = m_prohibitedDataTypes?.Select(t => t.TypeId),
                parameterNames = m_paramNames,
                requireCategoryBinding = m_requireCategoryBinding,
            });
        }

        /// <summary>Keeps the parameters the user picked (a JSON list of closures) and closes the dialog with OK.</summary>
        public void addParametersToProject(string closures)
        {
            m_parametersToAdd = JsonConvert.DeserializeObject<List<ParameterClosure>>(closures) ?? new List<ParameterClosure>();
            m_window.Dispatcher.Invoke(() => m_window.DialogResult = true);
        }

        /// <summary>Closes the dialog without a result.</summary>
        public void closeDialog()
        {
            m_window.Dispatcher.Invoke(() => m_window.DialogResult = false);
        }

        /// <summary>Records the page's analytics attributes (a JSON object of names and values).</summary>
        public void collectADPData(string attributes)
        {
            ParametersServiceAnalytics.Instance.collectADPData(JsonConvert.DeserializeObject<Dictionary<string, string>>(attributes));
        }

        public List<ParameterClosure> GetParametersToAddToProject() => m_parametersToAdd;

        /// <summary>The schemas the picked parameters depend on, each once.</summary>
        public IDictionary<string, string> GetDependencies()
        {
            var dependencies = new Dictionary<string, string>();
            foreach (var dependency in m_parametersToAdd.SelectMany(p => p.Dependencies))
            {
                dependencies[dependency.Key] = dependency.Value;
            }
            return dependencies;
        }

        /// <summary>The categories the picked parameters are bound to, each once.</summary>
        public IList<string> GetBindings() => m_parametersToAdd.SelectMany(p => p.CategoryBindings).Distinct().ToList();

        /// <summary>The group of the first picked parameter; empty when none was picked.</summary>
        public string GetGroupTypeId() => m_parametersToAdd.FirstOrDefault()?.GroupId ?? string.Empty;
    }
}
