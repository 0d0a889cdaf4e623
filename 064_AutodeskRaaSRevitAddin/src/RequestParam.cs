namespace Autodesk.RaaS.RevitAddin
{
    /// <summary>One query parameter of a request to the service.</summary>
    internal class RequestParam
    {
        public RequestParam(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; }
    }
}
