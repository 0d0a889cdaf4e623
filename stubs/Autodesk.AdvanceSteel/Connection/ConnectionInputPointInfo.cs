// Stand-in for the steel modelling library: an input point a connection asks for: its prompt, the input member it belongs to, and its restriction.
namespace Autodesk.AdvanceSteel.Connection
{
    public class ConnectionInputPointInfo
    {
        public ConnectionInputPointInfo(string selectionText, int inputMemberIndex, int restriction)
        {
            SelectionText = selectionText;
            InputMemberIndex = inputMemberIndex;
            Restriction = restriction;
        }

        public string SelectionText { get; }
        public int InputMemberIndex { get; }
        public int Restriction { get; }
    }
}
