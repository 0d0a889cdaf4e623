namespace AddInManagerDB.Exceptions {
    /// <summary>
    /// Represents an exception, specific for the application's logic.
    /// </summary>
    class AddInsManagerException : Exception {
        /// <summary>
        /// Class constructor.
        /// </summary>
        public AddInsManagerException ()
            : base () { }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="errMsg">The exception message.</param>
        public AddInsManagerException ( string errMsg )
            : base ( errMsg ) { }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="errMsg">The exception message.</param>
        /// <param name="innerException">The inner exception involved.</param>
        public AddInsManagerException ( string errMsg , Exception innerException )
            : base ( errMsg , innerException ) { }
    }
}
