using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes each pool's copies when it wakes and hands them out in turn, so shots and effects are
/// reused instead of created.
/// </summary>
public class ObjectPooler : MonoBehaviour
{
    [System.Serializable]
    public class Pool
    {
        public string tag;
        public GameObject prefab;
        public int size;
    }

    public static ObjectPooler instance;
    public List<Pool> pools;
    private Dictionary<string, Queue<GameObject>> poolDictionary;

    private void Awake() {
        instance = this;
        poolDictionary = new Dictionary<string, Queue<GameObject>>();
        foreach(Pool pool in pools) {
            Queue<GameObject> objectPool = new Queue<GameObject>();
            for(int i = 0; i < pool.size; i++) {
                GameObject obj = Instantiate(pool.prefab,transform);
                obj.SetActive(false);
                objectPool.Enqueue(obj);
            }
            poolDictionary.Add(pool.tag,objectPool);
        }
    }

    /// <summary>
    /// Takes the copy that has waited longest, places and shows it, and queues it again for later
    /// reuse.
    /// </summary>
    public GameObject spawnFromPool(string tag, Vector3 position, Quaternion rotation, Transform parent = null) {
        if(!poolDictionary.ContainsKey(tag)) {
            Debug.LogWarning("Pool with tag " + tag + " doesn't exist.");
            return null;
        }
        GameObject objectToSpawn = poolDictionary[tag].Dequeue();
        objectToSpawn.SetActive(true);
        objectToSpawn.transform.position = position;
        objectToSpawn.transform.rotation = rotation;
        objectToSpawn.transform.parent = parent;
        poolDictionary[tag].Enqueue(objectToSpawn);
        return objectToSpawn;
    }
}
