/// <summary>
/// Wraps a player record as an album card; two cards count as equal when their players share the
/// same ObjectId.
/// </summary>
public class AlbumCard
{
    public PlayerMasterParseClass player;

    public AlbumCard(PlayerMasterParseClass player)
    {
        this.player = player;
    }

    public override bool Equals(object obj)
    {
        if (player.ObjectId == ((AlbumCard)obj).player.ObjectId)
            return true;
        else
            return false;
    }
}
