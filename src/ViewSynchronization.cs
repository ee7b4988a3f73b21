/// <summary>
/// Options for synchronization of PhotonViews. Regarding the needs of clients joining later on.
/// </summary>
public enum ViewSynchronization
{
   /// <summary>No messages for this view.</summary>
   Off,

   /// <summary>Full reliable serialization for this PhotonView at a fixed rate.</summary>
   ReliableDeltaCompressed,

   /// <summary>Full unreliable serialization for this PhotonView at a fixed rate.</summary>
   Unreliable,

   /// <summary>Unreliable (non-constant) updates which are only sent they differ from previously sent data. Saves traffic.</summary>
   UnreliableOnChange
}
