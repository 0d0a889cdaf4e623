// Stand-in for the host's API: one failure that a transaction posted.
namespace Autodesk.Revit.DB
{
    public class FailureMessageAccessor
    {
        private readonly string m_description;

        public FailureMessageAccessor(string description)
        {
            m_description = description;
        }

        public string GetDescriptionText() => m_description;
    }
}
