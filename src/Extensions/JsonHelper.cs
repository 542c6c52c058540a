/*
 * Unity's JsonUtility cannot handle a bare top-level array, so these helpers wrap the array in an
 * object with an Items field. JSON read back must therefore have the shape {"Items":[...]}, and
 * ToJson writes that same shape.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Flutter.Extensions
{
    public static class JsonHelper
    {
        public static IList<T> FromJson<T>(string json)
        {
            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
            return wrapper.Items.ToList();
        }

        public static string ToJson<T>(T[] array)
        {
            Wrapper<T> wrapper = new Wrapper<T>();
            wrapper.Items = array;
            return JsonUtility.ToJson(wrapper);
        }

        [System.Serializable]
        private class Wrapper<T>
        {
            /// <summary>
            /// The field name Items is the JSON key, so renaming it changes the format and breaks
            /// previously saved text.
            /// </summary>
            public T[] Items;
        }
    }
}
