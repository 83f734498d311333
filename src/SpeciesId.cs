using Obtanix.Photon.Serialization;

///<summary>
/// An integer identifier for a species represented in the game.
/// </summary>
public class SpeciesId: ISerializableValue {
  /// <summary>
  /// Any int is accepted unchecked, including zero and negatives.
  /// </summary>
  public SpeciesId(int value) {
    Value = value;
  }
  
  /// <summary>
  /// Only this class can reassign Value.
  /// </summary>
  [SerializableValueProperty(0)]
  public int Value { get; private set; }
}
