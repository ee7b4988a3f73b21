/// <summary>
/// Marks a point in a navigation graph and, when drawGizmos is on, draws green editor lines from
/// this point to each point it lists as a connection.
/// </summary>
public class Map_NavigationPoint : UnityEngine.MonoBehaviour
{
    public Map_NavigationPoint[]    connections;
    
    public bool     drawGizmos;

    void OnDrawGizmos()
    {
        if (drawGizmos ==false || connections.Length==0)
            return;
            
        UnityEngine.Gizmos.color =  UnityEngine.Color.green;
        for(int i=0;i<connections.Length;i++)
        {
            UnityEngine.Gizmos.DrawLine(transform.position, connections[i].transform.position);
        }
    }
}
