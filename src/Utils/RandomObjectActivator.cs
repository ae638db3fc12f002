/*
 * Deactivates every assigned object at Start and then activates one picked uniformly at random.
 * Null entries are skipped when deactivating. If the picked slot is null, everything stays
 * inactive.
 */
using UnityEngine;

namespace Utils
{
    public class RandomObjectActivator : MonoBehaviour
    {
        [Tooltip("Drag and drop objects you want to randomize here")]
        public GameObject[] objectsToRandomize;

        private void Start()
        {
            // A missing or empty array logs an error and leaves all objects as they were.
            if (objectsToRandomize == null || objectsToRandomize.Length == 0)
            {
                Debug.LogError("No objects assigned to RandomObjectActivator on " + gameObject.name);
                return;
            }

            // First, deactivate all objects
            foreach (GameObject obj in objectsToRandomize)
            {
                if (obj != null)
                {
                    obj.SetActive(false);
                }
            }

            // Choose a random index
            int randomIndex = Random.Range(0, objectsToRandomize.Length);
            
            // Activate the chosen object
            if (objectsToRandomize[randomIndex] != null)
            {
                // Only the picked object is reactivated.
                objectsToRandomize[randomIndex].SetActive(true);
                Debug.Log("Activated object: " + objectsToRandomize[randomIndex].name);
            }
        }
    }
}
