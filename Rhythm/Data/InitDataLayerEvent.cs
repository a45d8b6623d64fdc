/*
 * Event that carries the database instances for setting up the data layer; its Message is always
 * "init data layer".
 */
namespace Rhythm.Data
{
    public class InitDataLayerEvent : Event
    {
        public InitDataLayerEvent()
        {

        }

        public DatabaseInstance[] Databases { get; set; }

        public override string Message
        {
            get
            {
                return "init data layer";
            }
        }
    }
}
