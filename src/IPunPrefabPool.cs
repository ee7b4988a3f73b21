using UnityEngine;

/// <summary>
/// Defines an interface for object pooling. Used for PhotonNetwork.Instantiate/Destroy calls.
/// </summary>
public interface IPunPrefabPool
{
   /// <summary>
   /// Must return the object to use for the given prefab id at this pose.
   /// </summary>
   GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);

   void Destroy(GameObject gameObject);
}
