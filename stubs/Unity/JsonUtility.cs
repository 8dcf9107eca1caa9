// Stand-in for Unity's UnityEngine.JsonUtility: reads JSON into the public fields of an object.
using System.Text.Json;

namespace UnityEngine {
    public static class JsonUtility {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) {
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }
}
