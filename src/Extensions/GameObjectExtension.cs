/*
 * Finds a descendant Transform by name, either among direct children through Transform.Find or by
 * a depth-first search of the whole hierarchy. The generic overload then returns a component from
 * the match.
 */
using UnityEngine;

namespace Flutter.Extensions
{
    public static class GameObjectExtension
    {
        public static Transform SearchForNamedChild(this Transform target, string name, bool recursive = false)
        {
            if (!recursive)
            {
                // In this non-recursive branch, only direct children match a plain name.
                return target.Find(name);
            }
            else
            {
                // The search is depth-first in child order: each child's name is checked before
                // its own descendants, then the next sibling. With duplicate names, the first one
                // met this way wins, and null means no match anywhere below.
                for (int i = 0; i < target.childCount; i++)
                {
                    Transform child = target.GetChild(i);

                    if (child.name == name)
                        return child;

                    if (recursive)
                    {
                        Transform foundChild = SearchForNamedChild(target.GetChild(i), name, recursive);

                        if (foundChild != null)
                            return foundChild;
                    }
                }
            }

            return null;
        }

        public static T SearchForNamedChild<T>(this Transform target, string name, bool recursive = false)
            where T : class
        {
            // The class constraint lets null be returned when no Transform matches. Callers must
            // therefore null-check before using the component.
            Transform foundObject = SearchForNamedChild(target, name, recursive);
            
            if (foundObject != null)
                return foundObject.GetComponent<T>();
            else
            {
                return null;
            }
        }
    }
}
