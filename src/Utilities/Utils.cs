using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using BraviLor.Scripts.Models;

namespace BraviLor.Scripts.Utilities
{
    public static class Utils
    {
        public static bool CheckInternet()
        {
            return UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable;
        }

        /// <summary>
        /// Performs a deep copy on a given object
        /// Use: var clone = Utils.DeepClone(source)
        /// Use: var clone = Utils.DeepClone<{ClassType}>(source)
        /// </summary>
        /// <param name="obj"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T DeepClone<T>(T obj)
        {
            // Cloning goes through JSON, so only members Newtonsoft serializes survive and the
            // type must be deserializable.
            var json = JsonConvert.SerializeObject(obj);
            return JsonConvert.DeserializeObject<T>(json);
        }
        
        /// <summary>
        /// Returns all navigation items found in the root and any child if contains any
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        public static IEnumerable<NavigationItem> AllItems(this NavigationItem root)
        {
            // Depth-first, parent before children; a null root or null child list yields nothing
            // further.
            if (root == null)
            {
                yield break;
            }

            yield return root;
            if (root.SubNodes == null)
            {
                yield break;
            }

            foreach (var item in root.SubNodes.SelectMany(AllItems))
            {
                yield return item;
            }
        }
    }
}
