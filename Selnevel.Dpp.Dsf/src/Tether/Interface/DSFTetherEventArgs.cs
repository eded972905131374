using Selnevel.Dpp.Dsf.Utility;

namespace Selnevel.Dpp.Dsf.Tether.Interface {
    /// <summary>
    /// Tethering event information
    /// </summary>
    public class DSFTetherEventArgs {
        private DppEuCommandID commandID;

        /// <summary>
        /// command id
        /// </summary>
        public DppEuCommandID CommandID { get { return commandID; } }

        /// <summary>
        /// message
        /// </summary>
        public string Message { get { return message; } }
        /// <summary>
        /// Starts as an empty string so Message never returns null when the single-argument
        /// constructor is used.
        /// </summary>
        private string message = string.Empty;

        /// <summary>
        /// constractor
        /// </summary>
        /// <param name="id">command id</param>
        internal DSFTetherEventArgs(DppEuCommandID id) {
            // No message is given here, so Message keeps its empty default.
            this.commandID = id;
        }

        /// <summary>
        /// constractor
        /// </summary>
        /// <param name="id">command id</param>
        /// <param name="message">message</param>
        internal DSFTetherEventArgs(DppEuCommandID id, string message) {
            this.commandID = id;
            this.message = message;
        }
    }
}
