using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace DBService.Common 
{
    /// <summary>
    /// Copies element references into an existing target, so bindings to the target object stay in
    /// place.
    /// </summary>
    public static class CollectionCopy
    {

        /// <summary>  
        /// 复制集合
        /// </summary>  
        /// <typeparam name="T">范型</typeparam>  
        /// <param name="sourceCollection">Source collection to Copy</param>  
        /// <param name="targetCollection">Target collection to Copy</param>  
        public static void CopyObservableCollection<T>(this ObservableCollection<T> sourceCollection, ObservableCollection<T> targetCollection)
        {
            // A null source or target leaves the target unchanged rather than throwing.
            if (sourceCollection == null || targetCollection == null)
            {
                return;
            }
            
            //Copy elements of first collection to second collection  
            targetCollection.Clear();
            // Each Add raises its own change notification on the ObservableCollection.
            foreach (T item in sourceCollection)
            {
                targetCollection.Add(item);
            }
        }

        /// <summary>
        /// Same copy for plain lists; the name is kept for both overloads.
        /// </summary>
        public static void CopyObservableCollection<T>(this List<T> sourceCollection, List<T> targetCollection)
        {
            if (sourceCollection == null || targetCollection == null)
            {
                return;
            }
            //Copy elements of first collection to second collection  
            targetCollection.Clear();
            // Passing the same list as source and target clears it first, so it ends empty.
            foreach (T item in sourceCollection)
            {
                targetCollection.Add(item);
            }
        }
    }
}
