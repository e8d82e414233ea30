namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// Field sets for SqlCeQueryOp.QueryByFields, named after their table: the rows whose key
    /// column holds the value.
    /// </summary>
    public class param<T>
    {
        public param(T paramId)
        {
            param_id = paramId;
        }

        public T param_id { get; private set; }
    }

    public class block_param_link<T>
    {
        public block_param_link(T paramId)
        {
            param_id = paramId;
        }

        public T param_id { get; private set; }
    }

    public class block<T>
    {
        public block(T blockId)
        {
            block_id = blockId;
        }

        public T block_id { get; private set; }
    }
}
