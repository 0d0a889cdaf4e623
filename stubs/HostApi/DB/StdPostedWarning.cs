// Stand-in for the host's API: a standard warning posted on an element, which stays on the model until it is taken back.
namespace Autodesk.Revit.DB
{
    public class StdPostedWarning
    {
        private readonly ElementId m_elementId;
        private readonly FailureDefinitionId m_failureId;

        public StdPostedWarning(ElementId elementId, FailureDefinitionId failureId)
        {
            m_elementId = elementId;
            m_failureId = failureId;
        }

        /// <summary>Posts the warning on the element (its failure id kept in the parameter "PostedWarning"), or takes it back.</summary>
        public void UpdateWarning(Document document, bool post)
        {
            var element = document.GetElement(m_elementId);
            if (post)
                element.ParameterStore["PostedWarning"] = m_failureId.Guid.ToString();
            else
                element.ParameterStore.Remove("PostedWarning");
        }
    }
}
