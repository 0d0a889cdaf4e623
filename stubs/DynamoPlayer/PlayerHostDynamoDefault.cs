// Stand-in for the script player's library: the player's host over an engine model that needs no host application.
using Dynamo.Models;

namespace DynamoPlayer
{
    public class PlayerHostDynamoDefault : PlayerHostDynamo
    {
        public PlayerHostDynamoDefault(DynamoModel model, IDynamoPlayerLogger<PlayerHostDynamo> logger) : base(model, logger)
        {
        }
    }
}
