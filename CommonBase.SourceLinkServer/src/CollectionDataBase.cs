/*
 * Abstract base that tags every data collection with a CollectionDataType fixed at construction.
 */
namespace CommonBase.SourceLinkServer
{
    public abstract class CollectionDataBase
    {
        public CollectionDataBase(CollectionDataType dataType)
        {
            DataType = dataType;
        }

        public CollectionDataType DataType { get; private set; }
    }
}
