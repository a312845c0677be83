using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace JalneTix.Interfaces
{
    public interface IGenericRepository
    {
        Task<ObservableCollection<T>> GetAsyncList<T>(string uri);

        Task<List<T>> GetListAsyncList<T>(string uri);

        Task<T> GetAsync<T>(string uri);

        Task<T> PostAsyncSingle<T>(T data, string uri);

        /// <summary>
        /// Reads the reply whatever its status, so a refusal such as "Already Exist" reaches the caller.
        /// </summary>
        Task<T> PostAsyncSingleCity<T>(T data, string uri);

        Task<T> PutAsyncSingle<T>(T data, string uri);

        /// <summary>
        /// Returns the reply text.
        /// </summary>
        Task<string> DeleteAsync(string uri);

        /// <summary>
        /// Sends the whole list in one request and returns the reply text.
        /// </summary>
        Task<string> PutTourPlanAsync<T>(ObservableCollection<T> data, string uri);
    }
}
