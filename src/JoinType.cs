/// <summary>
/// Defines the join type
/// </summary>
internal enum JoinType
{
   /// <summary>
   /// Create if not exists
   /// </summary>
   CreateRoom,

   /// <summary>
   /// Join room (failes if not exist)
   /// </summary>
   JoinRoom,

   /// <summary>
   /// Join ramdon room (failes if not exist)
   /// </summary>
   JoinRandomRoom,

   /// <summary>
   /// Join existing room or create it 
   /// </summary>
   JoinOrCreateRoom,
}
