using System;

namespace Selnevel.Dpp.Dsf.Utility {
    /// <summary>
    /// Wrapper class for data that needs indexing in thread pool parallel processing. 
    /// </summary>
    /// <typeparam name="T"> type of the indexed data </typeparam>
    public class Indexed<T> {

        public T Data;
        public int Index;
        /// <summary>
        /// Index records the item's position in the source sequence so results finished out of
        /// order on pool threads can be put back in order.
        /// </summary>
        public Indexed(T d, int i) {
            Data = d;
            Index = i;
        }
    }
}
