/// A player's place on the field by its stored position number (PlayerMasterParseClass.Position; 0 = Portero).
public enum FieldPosition
{
	Goalkeeper
}
