/// <summary>
/// A player's place on the field, in the order of the stored position numbers
/// (PlayerMasterParseClass.Position: Portero, Defensa, Medio, Delantero).
/// </summary>
public enum FieldPosition
{
	Goalkeeper,
	Defender,
	Midfielder,
	Forward
}
