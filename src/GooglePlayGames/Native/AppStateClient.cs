using GooglePlayGames.BasicApi;


namespace GooglePlayGames.Native
{
    internal interface AppStateClient
    {
        /// <summary>
        /// Loads the cloud data identified by the given id.  The returned 
        /// data will be returned via the given callback.
        /// </summary>
        void LoadState(int slot, OnStateLoadedListener listener);

        /// <summary>
        /// Updates the cloud data identified by the given id.
        /// If data exists for the given id it will be overwritten. If
        /// no data exits, new data will be created.
        /// <param name="slot">The Id associated with this request.</param>
        /// <param name="data">The data to save.</param>
        /// <param name="listener">The callback to invoke when the state is updated.</param>
        /// If it succeeds then the returned status code
        /// indicates whether a conflict occured.  The data returned will be 
        /// the saved data.
        /// </summary>
        void UpdateState(int slot, byte[] data, OnStateLoadedListener listener);
    }
}
