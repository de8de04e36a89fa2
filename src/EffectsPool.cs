/*
 * Keeps fixed-size pools of effect instances and shows one at a random spawn point on request.
 * Start calls Init on every element to create its instances inactive under the parent transform.
 * SpawnElement then routes an index to that element's RandomSpawn, which reuses the instances in a
 * ring, so an instance still showing is recycled once all are in use.
 */
using UnityEngine;

public class EffectsPool : MonoBehaviour
{
    public EffectElement[] Effects;

    /// <summary>
    /// One pooled effect: prefab, parent, pool size, candidate spawn points and a mirroring flag;
    /// _currentPool is the ring index of the instance used next.
    /// </summary>
    [System.Serializable]
    public class EffectElement
    {
        public Transform _effectPrefab;
        public Transform _effectTransform;
        public int _poolCount = 20;
        public Transform[] _spawnPositions; 
        
        public bool _scale;

        private Transform[] _prefabs;
        private int _currentPool;

        public void Init()
        {
            // Pool size is read only here, so changing _poolCount after Init does not resize the
            // pool.
            _prefabs = new Transform[_poolCount];

            for (int i = 0; i < _poolCount; i++)
            {
                _prefabs[i] = Instantiate(_effectPrefab, _effectTransform);
                _prefabs[i].gameObject.SetActive(false);
                
            }
        }

        public void RandomSpawn()
        {
            _prefabs[_currentPool].gameObject.SetActive(false);
            var position = _spawnPositions[Random.Range(0, _spawnPositions.Length)];
            _prefabs[_currentPool].position = position.position;
            _prefabs[_currentPool].gameObject.SetActive(true);

            // Ring advance: with 20 instances, index 19 becomes 20, which exceeds 19, so it wraps
            // to 0.
            _currentPool++;
            if (_currentPool> _prefabs.Length-1)
            {
                _currentPool = 0;
            }
            // Scale is set on the instance at the advanced index, the one the next call will show,
            // not the one just placed.
            float scale = Mathf.Abs(_prefabs[_currentPool].gameObject.transform.localScale.x);
            if (_scale)
            {
                // Negative x mirrors the sprite horizontally, keeping the size from the absolute x
                // scale.
                _prefabs[_currentPool].gameObject.transform.localScale = new Vector3(-scale, scale, scale); 
            }
            else 
            { 
                _prefabs[_currentPool].gameObject.transform.localScale = new Vector3(scale, scale, scale); 
            }
        }
    }

    void Start()
    {
        // Runs in Start, so SpawnElement called before this object's Start throws, as no instances
        // exist yet.
        for (int i = 0; i < Effects.Length; i++)
        {
            Effects[i].Init();
        }   
    }

    public void SpawnElement(int element)
    {
        if (Effects.Length > element && Effects[element]!=null)
        {
            Effects[element].RandomSpawn();
        }
    }

}
