/*
 * Keeps Google API data-store entries in a dictionary as JSON strings, so stored values last only
 * as long as this instance. Each operation finishes at once and returns an already-completed task.
 * Reading a missing key gives default(T), which is null for reference types.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Google.Apis.Util.Store;
using Google.Apis.Json;
using Newtonsoft.Json;
using Google.Apis.Services;

namespace Util
{
    public class InMemoryDataStore : IDataStore
    {
        private readonly Dictionary<string, string> _data = new Dictionary<string, string>();

        public Task ClearAsync()
        {
            _data.Clear();
            return Task.CompletedTask;
        }

        public Task DeleteAsync<T>(string key)
        {
            _data.Remove(key);
            return Task.CompletedTask;
        }

        public Task<T> GetAsync<T>(string key)
        {
            if (_data.TryGetValue(key, out var value))
            {
                return Task.FromResult(JsonConvert.DeserializeObject<T>(value));
            }
            return Task.FromResult(default(T));
        }

        public Task StoreAsync<T>(string key, T value)
        {
            // Saving under an existing key overwrites its value. Values are JSON round-tripped, so
            // GetAsync returns a new object rather than the one stored.
            _data[key] = JsonConvert.SerializeObject(value);
            return Task.CompletedTask;
        }
    }
}
