/*
 * Draws one player card cell of a scrolling grid, for album cells, rewards and match lineups. In
 * album mode the grid's data-change callback takes the player at the cell's data_index from
 * AlbumScreen.players_showing_ and checks whether the user owns that player. It then frees the old
 * portrait and calls Init with either the user's team record or the bare master record. Init draws
 * an owned card in full colour with stars, a level background and status overlays, or an unowned
 * card faded with a shadow. InitAsReward and InitAsMatch fill the same widgets from other sources,
 * without the fading.
 */
using UnityEngine;
using I2.Loc;

public class AlbumCardItem : InfiniteGridItem
{
    public UILabel labelAttack;
    public UILabel labelDefense;
    public UILabel labelGoalkeeper;

    public UILabel labelName;
	public UILabel labelUnits;
	public UILabel labelPosition;

	public UISprite spriteShadow;
    public UISprite stickerSprite;
    public UISprite valueSeparator;
    public UISprite spriteTeamShield;
    public UITexture texturePlayer;

    public GameObject fatigatedGameObject;
	public GameObject inUseGameObject;
    public Transform starsParent;
    public UISprite backgroundLeft;
    public UISprite backgroundRight;
    /// <summary>
    /// Background sprite names are this prefix followed by a level number; the default gives
    /// "bg_level3" for level 3, and level 1 is the lowest used.
    /// </summary>
    public string backgroundPrefix = "bg_level";

    /// <summary>
    /// The card currently drawn: a PlayerAlbumCard when the user owns the player, otherwise a plain
    /// AlbumCard. InitAsMatch leaves it unchanged.
    /// </summary>
    public AlbumCard card;

	public GameObject normalPlayerValuesGO;
	public GameObject goalkeeperValuesGO;

	public TiredBarHandler tiredBars;

    /// <summary>
    /// White at half opacity (alpha 1 × 0.5 = 0.5), used to tint the portrait and button colours of
    /// cards the user does not own.
    /// </summary>
    public static Color not_owned_alpha
    {
        get
        {
            Color color = Color.white;

            color.a *= 0.5f;

            return color;
        }
    }

    /// <summary>
    /// Null when card is a plain AlbumCard, since the as-cast fails; read it only after checking
    /// isPlayerCard.
    /// </summary>
    public PlayerAlbumCard playerCard
    {
        get
        {
            return card as PlayerAlbumCard;
        }
    }

    /// <summary>
    /// Tests the runtime type of card, so it is true for PlayerAlbumCard and any subclass; card
    /// must already be set.
    /// </summary>
    public bool isPlayerCard
    {
        get
        {
            return typeof(PlayerAlbumCard).IsAssignableFrom(this.card.GetType());
        }
    }

    /// <summary>
    /// Hooks the data-change callback once. If the cell already has a valid index when enabled, it
    /// draws right away instead of waiting for the next change.
    /// </summary>
    void OnEnable()
    {
        if(OnDataChange == null)
        {
            OnDataChange = new System.Action<int>(HandleOnDataChange);

            if (this.data_index >= 0)
                this.HandleOnDataChange(this.data_index);
        }
    }

    /// <summary>
    /// The passed index is not used; the cell reads its own data_index, and a negative index leaves
    /// the cell as it is.
    /// </summary>
    void HandleOnDataChange(int new_data_index)
    {
        if(this.data_index >= 0)
        {
            PlayerMasterParseClass players_showing_ = AlbumScreen.players_showing_[this.data_index];

            // A match among the user's players means the card is owned; -1 means only the master
            // record is available.
            int index = PlayerManager.instance.userPlayers.FindIndex(x => x.player.ObjectId == players_showing_.ObjectId);

            // Since we only load the texture when called in init
            // remove and unload the texture.
            if (this.texturePlayer.mainTexture != null)
            {
                string to_delete = this.texturePlayer.mainTexture.name;

                this.texturePlayer.mainTexture = null;

                // The name is read before mainTexture is cleared because the unload request is
                // made by asset name.
                Singleton<SpriteCache>.Instance.UnloadTemporalAssetsAsync(false, new string[] { to_delete });
            }

            // Owned players go through the PlayerTeamParseClass overload, which builds a
            // PlayerAlbumCard; others go through the master overload, which builds a plain
            // AlbumCard that is drawn faded.
            if (index >= 0)
            {
                Init(PlayerManager.instance.userPlayers[index]);
            }
            else
            {
                this.Init(players_showing_);
            }
        }
    }

    /// <summary>
    /// next_level_preview shows stats for one level above the current one, and hideButton disables
    /// the cell's UIButton; both matter only for owned cards. The cell must carry a UIButton
    /// component.
    /// </summary>
    public void Init(AlbumCard card, bool next_level_preview = false, bool hideButton = false)
    {
        this.card = card;

        this.labelName.text = card.player.nickname.ToUpper();
		this.labelPosition.text = card.player.position.ToString().ToUpper();

		// Goalkeepers show a separate value group in place of the attack and defense pair.
		if (card.player.position == PlayerMasterParseClass.Position.Portero)
		{
			this.normalPlayerValuesGO.SetActive(false);
			this.goalkeeperValuesGO.SetActive(true);
			
		}
		else
		{
			this.normalPlayerValuesGO.SetActive(true);
			this.goalkeeperValuesGO.SetActive(false);
		}

		// Spanish shows the raw enum name; any other language replaces it with a localized string
		// through PositionSwitch.
		if(I2.Loc.LocalizationManager.CurrentLanguage == "Spanish"){

			this.labelPosition.text = card.player.position.ToString().ToUpper();
		
		}
		else{
		
			Debug.LogWarning("We are translating the position");
		
			PositionSwitch( ( int)card.player.position);
		
		}

        this.stickerSprite.spriteName = card.player.type.ToString();

		// A sticker type outside these four leaves the separator with whatever colour it had
		// before.
		switch (card.player.type.ToString()) 
		{
			case "bronze_sticker":
			valueSeparator.color = ColorManager.bronzeColor;
				break;
			case "silver_sticker":
			valueSeparator.color = ColorManager.silverColor;
				break;
			case "gold_sticker":
			valueSeparator.color = ColorManager.goldColor;
				break;
			case "platinum_sticker":
			valueSeparator.color = ColorManager.platinumColor;
				break;
		}

        // The portrait is looked up in the sprite cache by player id, falling back to the shared
        // placeholder texture when the cache returns null.
        this.texturePlayer.mainTexture = Singleton<SpriteCache>.Instance.GetTexture(card.player.id);

        if (this.texturePlayer.mainTexture == null)
            this.texturePlayer.mainTexture = Singleton<SpriteCache>.Instance.noPlayerTexture;

        if (this.spriteTeamShield)
            this.spriteTeamShield.spriteName = card.player.teamID;

        // Overlays and the units badge are reset to hidden so nothing drawn for a previous player
        // stays visible; the branches below turn on only what applies.
        if (this.spriteShadow != null)
            this.spriteShadow.gameObject.SetActive(false);

        if (this.fatigatedGameObject != null)
			this.fatigatedGameObject.SetActive(false);

		if (this.inUseGameObject != null)
			this.inUseGameObject.SetActive(false);

        if (this.labelUnits != null)
            this.labelUnits.parent.gameObject.SetActive(false);

        if (isPlayerCard)
        {
			if (this.tiredBars != null)
				this.tiredBars.Init(playerCard.player);

            this.texturePlayer.color = Color.white;

            if (this.spriteShadow != null)
                this.spriteShadow.gameObject.SetActive(false);

            this.texturePlayer.color = Color.white;
            UIButton button_ = this.GetComponent<UIButton>();

            if (!hideButton)
            {
				button_.enabled = true;
                button_.defaultColor = Color.white;
                button_.hover = Color.white;
                button_.pressed = Color.white;
            }
            else
            {
				button_.enabled = false;
            }

            int int_level_ = this.playerCard.player.level;

            // Preview stat = ceil(base × level / 10 + base) for the next level; attack 50 at level
            // 2 becomes level 3 and ceil(50 × 0.3 + 50) = 65. The goalkeeper label reuses the
            // attack value.
            if (next_level_preview)
            {
                int_level_ += 1;
                this.labelAttack.text = Mathf.CeilToInt(card.player.attack * (int_level_ / 10f) + card.player.attack).ToString();
                this.labelGoalkeeper.text = Mathf.CeilToInt(card.player.attack * (int_level_ / 10f) + card.player.attack).ToString();
                this.labelDefense.text = Mathf.CeilToInt(card.player.defense * (int_level_ / 10f) + card.player.defense).ToString();
            }
            else
            {
                this.labelAttack.text = playerCard.player.attack.ToString();
                this.labelGoalkeeper.text = playerCard.player.attack.ToString();
                this.labelDefense.text = playerCard.player.defense.ToString();
            }

            // Shows the first min(level, 4) of the first four star children, using the previewed
            // level when next_level_preview is set; level 2 lights stars 0 and 1. starsParent must
            // have at least four children.
            for (int i = 0; i < 4; i++)
            {
                Transform tr_ = this.starsParent.GetChild(i);

                if (i < int_level_)
                {
                    tr_.gameObject.SetActive(true);
                }
                else
                {
                    tr_.gameObject.SetActive(false);
                }
            }

            // Levels 0 and 1 both use the level-1 background; higher levels use their own number.
            if (int_level_ <= 1)
            {
                this.backgroundLeft.spriteName = this.backgroundPrefix + 1.ToString();
                this.backgroundRight.spriteName = this.backgroundPrefix + 1.ToString();
            }
            else
            {
                this.backgroundLeft.spriteName = this.backgroundPrefix + int_level_;
                this.backgroundRight.spriteName = this.backgroundPrefix + int_level_;
            }

            // The count badge appears only for duplicates, meaning two or more units.
            if (playerCard.units > 1 && this.labelUnits != null)
            {
                this.labelUnits.parent.gameObject.SetActive(true);
                this.labelUnits.text = playerCard.units.ToString();
            }
			
			// In-use takes priority, so a player in use never shows the fatigue overlay, even with
			// zero fatigue.
			if ( playerCard.player.inUse ) 
			{
				if (this.inUseGameObject != null)
					this.inUseGameObject.SetActive(true);
			}
			else if (playerCard.player.fatigue == 0)
			{
				if (this.fatigatedGameObject != null)
					this.fatigatedGameObject.SetActive(true);
			} 

			if (this.tiredBars != null)
				this.tiredBars.gameObject.SetActive(true);
        }
        else
        {
			// Unowned cards show raw stats, no stars and the level-1 background, faded with
			// not_owned_alpha and with the shadow on.
			this.labelAttack.text = card.player.attack.ToString();
			this.labelGoalkeeper.text = card.player.attack.ToString();
			this.labelDefense.text = card.player.defense.ToString();

            this.texturePlayer.color = not_owned_alpha;

			
            UIButton button_ = this.GetComponent<UIButton>();
            button_.defaultColor = not_owned_alpha;
            button_.hover = not_owned_alpha;
            button_.pressed = not_owned_alpha;


            if (this.spriteShadow != null)
                this.spriteShadow.gameObject.SetActive(true);

            if (this.labelUnits != null)
                this.labelUnits.parent.gameObject.SetActive(false);

            for (int i = 0; i < 4; i++)
            {
                Transform tr_ = this.starsParent.GetChild(i);

                tr_.gameObject.SetActive(false);
            }

            this.backgroundLeft.spriteName = this.backgroundPrefix + 1.ToString();
            this.backgroundRight.spriteName = this.backgroundPrefix + 1.ToString();

			if (this.tiredBars != null)
				this.tiredBars.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Wraps a master record as a plain AlbumCard, so the card is drawn as not owned.
    /// </summary>
    public void Init(PlayerMasterParseClass player)
    {
        this.card = new AlbumCard(player);

		this.Init(this.card, false, false);
    }

    /// <summary>
    /// Wraps a team record as a PlayerAlbumCard, so the card is drawn as owned, with level, units
    /// and status overlays.
    /// </summary>
    public void Init(PlayerTeamParseClass player, bool next_level_prefiew = false, bool hideButton = false)
    {
        this.card = new PlayerAlbumCard(player);

		this.Init(this.playerCard, next_level_prefiew, hideButton);
    }

	/// <summary>
	/// Maps 0 to 3 onto the four localized position names and writes the result, upper-cased, to
	/// labelPosition. Any other value logs an error and leaves the label with no position name.
	/// </summary>
	public void PositionSwitch(int toBeTranslated){

		string passedPos = string.Empty;
		switch (toBeTranslated) {
		
		case 0:

			passedPos = ScriptLocalization.Get("PORTERO");
			break;
		
		case 1:

			passedPos = ScriptLocalization.Get("DEFENSA");
			break;
		
		case 2:

			passedPos = ScriptLocalization.Get("MEDIO");
			break;
			
		case 3:

			passedPos = ScriptLocalization.Get("DELANTERO");
			break;
			
		default:

			Debug.LogError("You tried to translate a position that does not exist." + toBeTranslated);
			break;
		
		}
		
		this.labelPosition.text = passedPos.ToUpper();
	}

	/// <summary>
	/// Draws a card with no level information (no stars, level-1 background, tired bars hidden) and
	/// no fading. The units badge appears only when showUnits is set and the user owns at least one
	/// unit of this player.
	/// </summary>
	public void InitAsReward(AlbumCard card, bool showUnits = false)
	{
		this.card = card;
		
		
		this.labelName.text = card.player.nickname.ToUpper();
		this.labelAttack.text = card.player.attack.ToString();
		this.labelGoalkeeper.text = card.player.attack.ToString();
		this.labelDefense.text = card.player.defense.ToString();
		
		if(I2.Loc.LocalizationManager.CurrentLanguage == "Spanish"){

			this.labelPosition.text = card.player.position.ToString().ToUpper();
			
		}
		else{
			
			Debug.LogWarning("We are translating the position");
			PositionSwitch( ( int)card.player.position);
			
		}

		if (this.tiredBars != null)
			this.tiredBars.gameObject.SetActive(false);
		
		if (card.player.position == PlayerMasterParseClass.Position.Portero)
		{
			this.normalPlayerValuesGO.SetActive(false);
			this.goalkeeperValuesGO.SetActive(true);
			
		}
		else
		{
			this.normalPlayerValuesGO.SetActive(true);
			this.goalkeeperValuesGO.SetActive(false);
		}
		
		if (this.spriteShadow != null)
			this.spriteShadow.gameObject.SetActive(false);
		
		this.stickerSprite.spriteName = card.player.type.ToString();
		
		switch (card.player.type.ToString()) 
		{
		case "bronze_sticker":
			valueSeparator.color = ColorManager.bronzeColor;
			break;
		case "silver_sticker":
			valueSeparator.color = ColorManager.silverColor;
			break;
		case "gold_sticker":
			valueSeparator.color = ColorManager.goldColor;
			break;
		case "platinum_sticker":
			valueSeparator.color = ColorManager.platinumColor;
			break;
		}
		
		this.texturePlayer.mainTexture = Singleton<SpriteCache>.Instance.GetTexture(card.player.id);
		
		if (this.texturePlayer.mainTexture == null)
			this.texturePlayer.mainTexture = Singleton<SpriteCache>.Instance.noPlayerTexture;
		
		if (this.spriteTeamShield)
			this.spriteTeamShield.spriteName = card.player.teamID;
		
		// Ownership is checked by ObjectId against the user's players; a null result means the
		// player is not owned and the badge stays hidden.
		PlayerTeamParseClass tmpPlayerTeam = PlayerManager.instance.userPlayers.Find(x=>x.player.ObjectId == card.player.ObjectId);
		if(showUnits && tmpPlayerTeam != null && tmpPlayerTeam.units > 0)
		{
			if(this.labelUnits != null){
				
				this.labelUnits.parent.gameObject.SetActive(true);
				this.labelUnits.text = tmpPlayerTeam.units.ToString();
			}
		}
		else
		{
			if(this.labelUnits != null)
				this.labelUnits.parent.gameObject.SetActive(false);
		}
		

		for (int i = 0; i < 4; i++)
		{
			Transform tr_ = this.starsParent.GetChild(i);
			
			tr_.gameObject.SetActive(false);
		}
		
		this.backgroundLeft.spriteName = this.backgroundPrefix + 1.ToString();
		this.backgroundRight.spriteName = this.backgroundPrefix + 1.ToString();
	}

    /// <summary>
    /// Draws from a match Player rather than from a card record, and leaves card untouched.
    /// </summary>
    public void InitAsMatch(Player player)
    {
        labelName.text = player.nickname.ToUpper();

        labelAttack.text = player.attackValue.ToString();
        labelGoalkeeper.text = player.attackValue.ToString();
        labelDefense.text = player.defenseValue.ToString();

		if(I2.Loc.LocalizationManager.CurrentLanguage == "Spanish"){

			labelPosition.text = player.position.ToString().ToUpper();
			
		}
		else{
			// Subtracts one so the Player enum value falls into PositionSwitch's 0 to 3 cases.
			PositionSwitch( (int)player.position - 1);
		}

		if (tiredBars != null)
			tiredBars.gameObject.SetActive(false);
		
		if (player.position == Player.PlayerPosition.portero)
		{
			normalPlayerValuesGO.SetActive(false);
			goalkeeperValuesGO.SetActive(true);		
		}
		else
		{
			normalPlayerValuesGO.SetActive(true);
			goalkeeperValuesGO.SetActive(false);
		}

        // Here the sticker name comes from the category enum rather than from a type string.
        switch (player.category)
        {
            case Player.PlayerCategory.bronze:
                stickerSprite.spriteName = "bronze_sticker";
                valueSeparator.color = ColorManager.bronzeColor;
                break;
            case Player.PlayerCategory.silver:
                stickerSprite.spriteName = "silver_sticker";
                valueSeparator.color = ColorManager.silverColor;
                break;
            case Player.PlayerCategory.gold:
                stickerSprite.spriteName = "gold_sticker";
                valueSeparator.color = ColorManager.goldColor;
                break;
            case Player.PlayerCategory.platinum:
                stickerSprite.spriteName = "platinum_sticker";
                valueSeparator.color = ColorManager.platinumColor;
                break;
        }


        texturePlayer.mainTexture = Singleton<SpriteCache>.Instance.GetTexture(player.id);

        if (texturePlayer.mainTexture == null)
            texturePlayer.mainTexture = Singleton<SpriteCache>.Instance.noPlayerTexture;

        spriteTeamShield.spriteName = player.realTeamName;

        int int_level_ = player.level;

        for (int i = 0; i < 4; i++)
        {
            Transform tr_ = this.starsParent.GetChild(i);

            if (i < int_level_)
            {
                tr_.gameObject.SetActive(true);
            }
            else
            {
                tr_.gameObject.SetActive(false);
            }
        }

        // Only level 0 is mapped to the level-1 background; any other value, including 1, uses its
        // own number.
        if (int_level_ == 0)
        {
            this.backgroundLeft.spriteName = this.backgroundPrefix + 1.ToString();
            this.backgroundRight.spriteName = this.backgroundPrefix + 1.ToString();
        }
        else
        {
            this.backgroundLeft.spriteName = this.backgroundPrefix + int_level_;
            this.backgroundRight.spriteName = this.backgroundPrefix + int_level_;
        }
    }

    /// <summary>
    /// Reuses the existing card object when there is one and only swaps its player. Because card is
    /// typed AlbumCard, the assignment writes the base player field, which InitAsReward reads.
    /// </summary>
    public void InitAsReward(PlayerMasterParseClass player)
	{
        if (card == null)
        {
            card = new AlbumCard(player);
        }
        else
        {
            card.player = player;
        }

		InitAsReward(card);
	}

    /// <summary>
    /// Equal only to another object of exactly type AlbumCardItem, and only when both cards are
    /// set. When both cards are owned, the team records' master ObjectIds are compared; otherwise
    /// the base player ObjectIds are compared.
    /// </summary>
    public override bool Equals(object o)
    {
        if (o == null) return false;

        if (o.GetType() != typeof(AlbumCardItem)) return false;

        AlbumCardItem _s = (AlbumCardItem)o;

        if (this.card == null || _s.card == null) return false;

        if (this.isPlayerCard && _s.isPlayerCard)
        {
            return this.playerCard.player.player.ObjectId == _s.playerCard.player.player.ObjectId;
        }
        else
        {
            return this.card.player.ObjectId == _s.card.player.ObjectId;
        }
    }
}
