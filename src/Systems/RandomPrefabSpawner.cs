/*
 * Scatters prefab instances at random points on a flat rectangle or disc centred on this object,
 * then can rebake a NavMesh. SpawnAllPrefabs runs at Start and asks GetRandomSpawnPosition for
 * each requested copy. That method samples GenerateRandomPosition up to maxAttempts times and
 * keeps the first point that IsPositionValid accepts. Accepted points are stored in
 * spawnedPositions, which drives both the spacing test and the yellow gizmo spheres. Instances are
 * parented under this transform, and ClearSpawnedObjects finds them there; it destroys every child
 * and empties the list.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.AI.Navigation;

namespace Systems
{
    public class RandomPrefabSpawner : MonoBehaviour
    {
        [Header("Spawn Settings")]
        [SerializeField] private List<PrefabSpawnData> prefabsToSpawn = new();

        [Header("Area Settings")]
        [SerializeField] private SpawnAreaType areaType = SpawnAreaType.Rectangle;
        /// <summary>
        /// X spans world X and Y spans world Z. Only the Rectangle area reads this.
        /// </summary>
        [SerializeField] private Vector2 areaSize = new Vector2(50f, 50f);
        /// <summary>
        /// Only the Circle area reads this.
        /// </summary>
        [SerializeField] private float circleRadius = 25f;

        [Header("Spawn Constraints")]
        [SerializeField] private float minDistanceBetweenObjects = 2f;
        /// <summary>
        /// If this is zero or less, no candidate is ever tried and every copy fails.
        /// </summary>
        [SerializeField] private int maxAttempts = 30;
        [SerializeField] private bool checkCollisions = true;
        [SerializeField] private LayerMask collisionCheckLayers;

        [Header("NavMesh Settings")]
        [SerializeField] private bool rebakeNavMeshAfterSpawn = true;
        /// <summary>
        /// If this is left empty, it is filled from a parent on the first rebake and then kept.
        /// </summary>
        [SerializeField] private NavMeshSurface navMeshSurface;
        
        [Header("Debug")]
        [SerializeField] private bool showGizmos = true;

        /// <summary>
        /// Holds only points accepted since the last clear, so spacing is enforced among this
        /// spawner's own instances.
        /// </summary>
        private List<Vector3> spawnedPositions = new List<Vector3>();

        private void Start()
        {
            SpawnAllPrefabs();
        }

        /// <summary>
        /// Spawn all configured prefabs
        /// </summary>
        public void SpawnAllPrefabs()
        {
            // Clear previous spawned positions
            spawnedPositions.Clear();

            foreach (var prefabData in prefabsToSpawn)
            {
                if (prefabData.prefab == null)
                {
                    Debug.LogWarning("[RandomPrefabSpawner] Prefab is null, skipping.");
                    continue;
                }

                for (int i = 0; i < prefabData.count; i++)
                {
                    // A result of Vector3.zero signals failure here, so that copy is skipped and
                    // fewer than count instances may appear.
                    Vector3 spawnPosition = GetRandomSpawnPosition();
                    
                    if (spawnPosition != Vector3.zero)
                    {
                        SpawnPrefab(prefabData.prefab, spawnPosition, prefabData.randomRotation);
                        // The point is recorded right away, so later candidates in the same pass
                        // keep their distance from it.
                        spawnedPositions.Add(spawnPosition);
                    }
                    else
                    {
                        Debug.LogWarning($"[RandomPrefabSpawner] Failed to find valid position for {prefabData.prefab.name}");
                    }
                }
            }
            
            // One bake covers the whole batch rather than one bake per instance.
            RebakeNavMesh();
        }

        /// <summary>
        /// Get random spawn position within the defined area
        /// </summary>
        private Vector3 GetRandomSpawnPosition()
        {
            for (int attempt = 0; attempt < maxAttempts; attempt++)
            {
                Vector3 randomPosition = GenerateRandomPosition();
                
                if (IsPositionValid(randomPosition))
                {
                    return randomPosition;
                }
            }
            
            return Vector3.zero; // No valid position found
        }

        /// <summary>
        /// Generate random position based on area type
        /// </summary>
        private Vector3 GenerateRandomPosition()
        {
            Vector3 basePosition = transform.position;

            switch (areaType)
            {
                case SpawnAreaType.Rectangle:
                    // With the default 50 by 50 size, X and Z each fall between -25 and 25 around
                    // the centre.
                    float randomX = Random.Range(-areaSize.x / 2f, areaSize.x / 2f);
                    float randomZ = Random.Range(-areaSize.y / 2f, areaSize.y / 2f);
                    // Y stays at the spawner's own height, because no ground probe is made.
                    return basePosition + new Vector3(randomX, 0f, randomZ);

                case SpawnAreaType.Circle:
                    // The point is uniform over the disc, so a radius of 25 keeps every point
                    // within 25 units of the centre.
                    Vector2 randomCircle = Random.insideUnitCircle * circleRadius;
                    return basePosition + new Vector3(randomCircle.x, 0f, randomCircle.y);

                default:
                    return basePosition;
            }
        }

        /// <summary>
        /// Check if position is valid (no collisions, far enough from other objects)
        /// </summary>
        private bool IsPositionValid(Vector3 position)
        {
            // Check distance from other spawned objects
            foreach (Vector3 spawnedPos in spawnedPositions)
            {
                // With the default spacing of 2, a candidate 1.5 units from an earlier point is
                // rejected.
                if (Vector3.Distance(position, spawnedPos) < minDistanceBetweenObjects)
                {
                    return false;
                }
            }

            // Check for collisions with existing objects
            if (checkCollisions)
            {
                // The probe radius is half the spacing, 1 unit by default. Colliders on the masked
                // layers, including earlier instances, block the spot.
                Collider[] colliders = Physics.OverlapSphere(position, minDistanceBetweenObjects / 2f, collisionCheckLayers);
                if (colliders.Length > 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Spawn a specific prefab at position
        /// </summary>
        private void SpawnPrefab(GameObject prefab, Vector3 position, bool randomRotation)
        {
            // A random rotation is yaw only; otherwise the prefab's own rotation is kept.
            Quaternion rotation = randomRotation ? Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) : prefab.transform.rotation;
            GameObject instance = Instantiate(prefab, position, rotation);
            // SetParent keeps the world position, and the parenting is what lets
            // ClearSpawnedObjects find the instance.
            instance.transform.SetParent(transform);
        }

        /// <summary>
        /// Clear all spawned objects
        /// </summary>
        public void ClearSpawnedObjects()
        {
            // The loop runs backwards so that DestroyImmediate, which removes children at once,
            // does not shift indices still to be visited.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                if (Application.isPlaying)
                {
                    // Deactivated at once, so the bake below leaves it out before it is destroyed.
                    transform.GetChild(i).gameObject.SetActive(false);
                    Destroy(transform.GetChild(i).gameObject);
                }
                else
                {
                    // Outside play mode, Destroy is not allowed, so the immediate form is used.
                    DestroyImmediate(transform.GetChild(i).gameObject);
                }
            }
            
            spawnedPositions.Clear();
            RebakeNavMesh();
        }

        /// <summary>
        /// Rebake NavMesh if enabled and surface is assigned
        /// </summary>
        private void RebakeNavMesh()
        {
            if (!rebakeNavMeshAfterSpawn)
                return;

            if (navMeshSurface == null)
            {
                // Find NavMeshSurface in parents
                navMeshSurface = GetComponentInParent<NavMeshSurface>();
            }

            if (navMeshSurface != null)
            {
                // BuildNavMesh bakes synchronously, on the calling frame.
                navMeshSurface.BuildNavMesh();
                Debug.Log("[RandomPrefabSpawner] NavMesh rebaked successfully.");
            }
            else
            {
                Debug.LogWarning("[RandomPrefabSpawner] NavMeshSurface not found. Cannot rebake NavMesh.");
            }
        }

        /// <summary>
        /// Visualize spawn area in Scene view
        /// </summary>
        private void OnDrawGizmos()
        {
            if (!showGizmos) return;

            Gizmos.color = Color.green;
            Vector3 center = transform.position;

            switch (areaType)
            {
                case SpawnAreaType.Rectangle:
                    // A 0.1-high box shows the rectangle as a flat outline.
                    Gizmos.DrawWireCube(center, new Vector3(areaSize.x, 0.1f, areaSize.y));
                    break;

                case SpawnAreaType.Circle:
                    DrawCircleGizmo(center, circleRadius);
                    break;
            }

            // Draw spawned positions
            Gizmos.color = Color.yellow;
            foreach (Vector3 pos in spawnedPositions)
            {
                // The sphere radius matches the collision probe in IsPositionValid.
                Gizmos.DrawWireSphere(pos, minDistanceBetweenObjects / 2f);
            }
        }

        private void DrawCircleGizmo(Vector3 center, float radius)
        {
            // 32 segments give steps of 11.25 degrees.
            int segments = 32;
            float angleStep = 360f / segments;
            Vector3 prevPoint = center + new Vector3(radius, 0, 0);

            // The loop runs through i equal to segments, so the last line ends at 360 degrees and
            // closes the ring on the start point.
            for (int i = 0; i <= segments; i++)
            {
                float angle = i * angleStep * Mathf.Deg2Rad;
                Vector3 newPoint = center + new Vector3(
                    Mathf.Cos(angle) * radius,
                    0,
                    Mathf.Sin(angle) * radius
                );
                Gizmos.DrawLine(prevPoint, newPoint);
                prevPoint = newPoint;
            }
        }
    }

    /// <summary>
    /// Each entry names one prefab, its copy count and whether it gets a random yaw. Min(1) clamps
    /// the count only in the Inspector.
    /// </summary>
    [System.Serializable]
    public class PrefabSpawnData
    {
        [Tooltip("Префаб для создания")]
        public GameObject prefab;
        
        [Tooltip("Количество экземпляров")]
        [Min(1)]
        public int count = 1;
        
        [Tooltip("Случайный поворот по оси Y")]
        public bool randomRotation = true;
    }
}
