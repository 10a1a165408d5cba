/// <summary>
/// Album card for a player the user owns, keeping the user's team record next to the master record
/// held by the base class.
/// </summary>
public class PlayerAlbumCard : AlbumCard
{
    /// <summary>
    /// Hides the base field; through an AlbumCard reference, player still means the master record.
    /// </summary>
    public new PlayerTeamParseClass player;

	public PlayerAlbumCard(PlayerTeamParseClass player) : base(player.player)
	{
		this.player = player;
	}

    public PlayerAlbumCard(PlayerAlbumCard card) : base(card.player.player)
    {
        this.player = card.player;
    }

	public int units
	{
		get
		{
			return this.player.units;
		}
	}
	
	public bool inUse {
		get {
			return this.player.inUse;
		}
		set {
			this.player.inUse = value;
		}
	}
	
	public System.DateTime recoveryDate {
		get {
			return this.player.recoveryDate;
		}
	}

    public override bool Equals(object obj)
    {
        if (obj.GetType() != typeof(PlayerAlbumCard))
            return false;

        if (this.player.ObjectId != ((PlayerAlbumCard)obj).player.ObjectId)
            return false;
        
        return true;
    }
}
