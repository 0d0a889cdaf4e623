// Stand-in for the visual programming engine: the view model of its window over a model.
using Dynamo.Models;

namespace Dynamo.ViewModels
{
    public class DynamoViewModel
    {
        public DynamoViewModel(DynamoModel model)
        {
            Model = model;
        }

        public DynamoModel Model { get; }
    }
}
