/*
 * Pools copies of one prefab loaded from Resources by path, reusing inactive copies instead of
 * instantiating new ones. Spawn hands out a copy under the given parent or under a holder object
 * this pool creates. UnSpawn and UnSpawnAll deactivate copies and move them back under that
 * holder. The list of copies is the only shared state, and each copy's active flag marks whether
 * it is in use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace DigitalColoring
{
    public class SubPool
    {
        public SubPool(string fullName)
        {
            ObjFullName = fullName;
            // A failed load only logs an error; the pool is still built.
            this.objPrefab = Resources.Load<GameObject>(fullName);
            if (objPrefab == null)
            {
                Debug.LogError("resources is not find:" + fullName);
            }
            objectsList = new List<GameObject>();
            // Each pool makes its own holder object in the scene, so two pools for the same path
            // get two holders.
            defaultParent = new GameObject("_defaultParent-" + fullName).transform;
        }

        public string ObjFullName
        {
            get; private set;
        }

        GameObject objPrefab;
        List<GameObject> objectsList;
        Transform defaultParent;

        public GameObject Spawn(Transform parent = null)
        {
            GameObject go = null;

            // A copy counts as free exactly when it is inactive, so anything that deactivates a
            // spawned copy elsewhere makes it available for reuse while still in use. Copies
            // destroyed elsewhere are dropped first.
            objectsList.RemoveAll(one => one == null);
            foreach (var one in objectsList)
            {
                if (!one.activeSelf)
                {
                    go = one;
                    break;
                }
            }
            if (go == null)
            {
                go = GameObject.Instantiate<GameObject>(objPrefab);
                objectsList.Add(go);
            }
            // Passing false keeps the copy's local position, rotation and scale instead of its
            // world ones.
            go.transform.SetParent(parent ?? defaultParent, false);
            go.SetActive(true);
            return go;
        }

        public void UnSpawn(GameObject go)
        {
            // Only copies this pool created are accepted; any other object is left as it is.
            if (!objectsList.Contains(go))
            {
                Debug.LogError("当前池不包含该对象");
                return;
            }
            go.SetActive(false);
            go.transform.SetParent(defaultParent, false);
        }

        public void UnSpawnAll()
        {
            objectsList.RemoveAll(one => one == null);
            foreach (var one in objectsList)
            {
                // Copies that are already inactive are skipped, so they are not reparented again.
                if (!one.activeSelf)
                {
                    continue;
                }
                one.SetActive(false);
                one.transform.SetParent(defaultParent, false);
            }
        }

        public bool Contains(GameObject go)
        {
            return objectsList.Contains(go);
        }
    }
}
