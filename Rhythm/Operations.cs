/*
 * Four operation events, one per verb, each passing its verb to the OperationEvent base and naming
 * the resource type in Message.
 */
namespace Rhythm
{
    public class Create<TResource> : OperationEvent<TResource>
    {
        public Create() : base("Create")
        {
        }

        /// <summary>
        /// Uses Type.Name, so Create&lt;Order&gt; reads "Create Order" and a generic resource such
        /// as List&lt;int&gt; reads "Create List`1".
        /// </summary>
        public override string Message => "Create " + typeof(TResource).Name;
    }

    public class Read<TResource> : OperationEvent<TResource>
    {
        public Read() : base("Read")
        {
        }

        public override string Message => "Read " + typeof(TResource).Name;
    }

    public class Update<TResource> : OperationEvent<TResource>
    {
        public Update() : base("Update")
        {
        }

        public override string Message => "Update " + typeof(TResource).Name;
    }

    public class Delete<TResource> : OperationEvent<TResource>
    {
        public Delete() : base("Delete")
        {
        }

        public override string Message => "Delete " + typeof(TResource).Name;
    }
}
