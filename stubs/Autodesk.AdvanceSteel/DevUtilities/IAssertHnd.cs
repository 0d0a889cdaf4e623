// Stand-in for the steel modelling library: a handler the steel core reports its failed assertions to.
namespace Autodesk.AdvanceSteel.DevUtilities
{
    public interface IAssertHnd
    {
        void Assert(string message, string file, uint line);
    }
}
