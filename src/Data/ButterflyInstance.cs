/*
 * Ties one butterfly in the world to its species data and its controller, keyed by species ID.
 */
using Flutter.Characters.Butterfly;

namespace Flutter.Data {
[System.Serializable]
public class ButterflyInstance {

    public ButterflyInstance(ButterflyData data) {
        ButterflyID = data.ID;
        ButterflyDetail = data;
    }

    public ButterflyInstance() { }

    public string ButterflyID;
    
    /// <summary>
    /// Not serialised: after loading, only ButterflyID remains, so this and Controller must be set
    /// again.
    /// </summary>
    [System.NonSerialized]
    public ButterflyData ButterflyDetail;

    [System.NonSerialized]
    public ButterflyController Controller;


}
}
