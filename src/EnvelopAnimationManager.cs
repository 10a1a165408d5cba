/*
 * Plays the envelope animation that shows five reward cards. StartAnimation stores the card ids,
 * skins the box meshes by type and starts a coroutine. That coroutine waits for the sprite cache,
 * fills the five card items, then walks a chain of coroutines, one per Animator state. Each link
 * polls the layer-0 state hash every frame and hands off to the next once the hash changes.
 * Touches in the early states fire the Open trigger and brighten the spotlights, and a touch in
 * the static final state fires Stop. Init must run before StartAnimation, because every state
 * comparison uses the hashes it computes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnvelopAnimationManager : MonoBehaviour 
{
	/// <summary>
	/// Awake sets this on every instance, so the last one to wake is the one other code reaches.
	/// </summary>
	public static EnvelopAnimationManager Instance;

	public static event System.Action OnEnvelopOpened;

	public GameObject ui_root_3d_;
	private GameObject ui_root_2d_;

	public Camera envelop_camara_;

	public GameObject open_button_;
	public GameObject stop_button_;

	public Animator envelop_animator_;

	public MeshRenderer topBoxMesh;
	public MeshRenderer bottomBoxMesh;

	public MeshRenderer plane01Mesh;
	public MeshRenderer plane02Mesh;
	public MeshRenderer plane03Mesh;
	public MeshRenderer plane04Mesh;

	public Material bronzeBoxMaterial;
	public Material silverBoxMaterial;
	public Material goldBoxMaterial;
	public Material platinumBoxMaterial;

	public SpriteRenderer spotlight_material_center_;
	public SpriteRenderer spotlight_material_left_;
	public SpriteRenderer spotlight_material_right_;

	/// <summary>
	/// False while a run is in progress; set to true at the end of the coroutine chain, after the
	/// 3D root is hidden.
	/// </summary>
	public bool animation_ended_;

	public AlbumCardItem card_1_;
	public AlbumCardItem card_2_;
	public AlbumCardItem card_3_;
	public AlbumCardItem card_4_;
	public AlbumCardItem card_5_;

	/// <summary>
	/// Full-path hashes of the Base Layer states, filled by Init and compared with the nameHash of
	/// layer 0.
	/// </summary>
	public int idle_state_;
	public int balls_come_state_;
	public int spin_state_;
	public int explode_state_;
	public int static_final_state_;
	public int exit_state_;
	public int exit_static_state_;

	/// <summary>
	/// Hashes of the Animator trigger parameters, also filled by Init.
	/// </summary>
	private int play_trigger_;
	private int stop_trigger_;
	private int open_trigger_;
	private int reset_trigger_;
	private bool allow_skip_;
	/// <summary>
	/// Guards SetOpenTrigger so the Open trigger and the spotlight tween fire once per run, even
	/// though touches are polled every frame. StartAnimation resets it.
	/// </summary>
	private bool spotlightPlayed = false;

	public int current_state_;

	/// <summary>
	/// Card ids kept from StartAnimation until the coroutine looks them up in
	/// ParseClass.loadedParseObjects.
	/// </summary>
	private string card_1_id_;
	private string card_2_id_;
	private string card_3_id_;
	private string card_4_id_;
	private string card_5_id_;
	
	void Awake()
	{
		Instance = this;
	}

	void Start () 
	{
		Init();
	}

	/// <summary>
	/// Hashes are built from the controller's state and parameter names, so those strings must
	/// match the controller exactly. The 3D root stays hidden until a run starts.
	/// </summary>
	public void Init()
	{
		idle_state_ = Animator.StringToHash( "Base Layer.Idle" );
		balls_come_state_ = Animator.StringToHash( "Base Layer.Envelop_BallsCome" );
		spin_state_ = Animator.StringToHash( "Base Layer.Envelop_Spin" );
		explode_state_ = Animator.StringToHash( "Base Layer.Envelop_Explode" );
		static_final_state_ = Animator.StringToHash( "Base Layer.Envelop_Static_Final" );
		exit_state_ = Animator.StringToHash( "Base Layer.Envelop_Exit" );
		exit_static_state_ = Animator.StringToHash( "Base Layer.Envelop_Exit_Static" );
		play_trigger_ = Animator.StringToHash( "Play" );
		stop_trigger_ = Animator.StringToHash( "Stop" );
		open_trigger_ = Animator.StringToHash( "Open" );
		reset_trigger_ = Animator.StringToHash( "Reset" );
		ui_root_3d_.SetActive( false );
	}

	/// <summary>
	/// The type value picks the box material: 0 bronze, 1 silver, 2 gold, 3 platinum, and anything
	/// else bronze. The camera is set to depth -1 here and raised to 2 only once the balls-come
	/// state is reached.
	/// </summary>
	public void StartAnimation( string card_1_id, string card_2_id, string card_3_id, string card_4_id, string card_5_id, bool allow_skip, int type  )
	{
		Debug.Log( "Starting Animation" );
		animation_ended_ = false;
		allow_skip_ = allow_skip;
		card_1_id_ = card_1_id;
		card_2_id_ = card_2_id;
		card_3_id_ = card_3_id;
		card_4_id_ = card_4_id;
		card_5_id_ = card_5_id;
		switch ( type ) 
		{
		case 0: 
			topBoxMesh.sharedMaterial = bronzeBoxMaterial;
			bottomBoxMesh.sharedMaterial = bronzeBoxMaterial;
			plane01Mesh.sharedMaterial = bronzeBoxMaterial;
			plane02Mesh.sharedMaterial = bronzeBoxMaterial;
			plane03Mesh.sharedMaterial = bronzeBoxMaterial;
			plane04Mesh.sharedMaterial = bronzeBoxMaterial;
			break;
		case 1: 
			topBoxMesh.sharedMaterial = silverBoxMaterial;
			bottomBoxMesh.sharedMaterial = silverBoxMaterial;
			plane01Mesh.sharedMaterial = silverBoxMaterial;
			plane02Mesh.sharedMaterial = silverBoxMaterial;
			plane03Mesh.sharedMaterial = silverBoxMaterial;
			plane04Mesh.sharedMaterial = silverBoxMaterial;
			break;
		case 2: 
			topBoxMesh.sharedMaterial = goldBoxMaterial;
			bottomBoxMesh.sharedMaterial = goldBoxMaterial;
			plane01Mesh.sharedMaterial = goldBoxMaterial;
			plane02Mesh.sharedMaterial = goldBoxMaterial;
			plane03Mesh.sharedMaterial = goldBoxMaterial;
			plane04Mesh.sharedMaterial = goldBoxMaterial;
			break;
		case 3: 
			topBoxMesh.sharedMaterial = platinumBoxMaterial;
			bottomBoxMesh.sharedMaterial = platinumBoxMaterial;
			plane01Mesh.sharedMaterial = platinumBoxMaterial;
			plane02Mesh.sharedMaterial = platinumBoxMaterial;
			plane03Mesh.sharedMaterial = platinumBoxMaterial;
			plane04Mesh.sharedMaterial = platinumBoxMaterial;
			break;
		default: 
			topBoxMesh.sharedMaterial = bronzeBoxMaterial;
			bottomBoxMesh.sharedMaterial = bronzeBoxMaterial;
			plane01Mesh.sharedMaterial = bronzeBoxMaterial;
			plane02Mesh.sharedMaterial = bronzeBoxMaterial;
			plane03Mesh.sharedMaterial = bronzeBoxMaterial;
			plane04Mesh.sharedMaterial = bronzeBoxMaterial;
			break;
		}
		// SetOpenTrigger and SetStopTrigger later swap which of these two buttons is visible.
		open_button_.SetActive( true );
		stop_button_.SetActive( false );
		envelop_camara_.depth = -1;
		ui_root_3d_.SetActive( true );
		spotlightPlayed = false;
		StartCoroutine( StartAnimation() );
	}

	public void SetOpenTrigger()
	{
		if ( !spotlightPlayed )
		{
			spotlightPlayed = true;
			Debug.Log( "Open Triggered" );
			envelop_animator_.SetTrigger( open_trigger_ );
			open_button_.SetActive( false );
			stop_button_.SetActive( true );
			// Tweens the spotlight alpha from 0.22, the idle value set in HandleIdleState, up to 1
			// over 0.75 seconds. OnColorUpdated receives each value.
			iTween.ValueTo( gameObject, iTween.Hash( "from", 0.22f, "to", 1f, "onupdate", "OnColorUpdated", "time", 0.75f, "easetype", iTween.EaseType.easeOutExpo ) );
		}
		
	}

	/// <summary>
	/// iTween calls this on each tween update; it checks FXMute before asking for the fieldRotating
	/// clip.
	/// </summary>
	void OnColorUpdated( float value )
	{
		if( !AudioManager.instance.FXMute )
			AudioManager.instance.fieldRotating.FXPlay();

		spotlight_material_center_.color = new Color( 1f, 1f, 1f, value );
		spotlight_material_left_.color = new Color( 1f, 1f, 1f, value );
		spotlight_material_right_.color = new Color( 1f, 1f, 1f, value );
	}

	/// <summary>
	/// Unlike SetOpenTrigger, this has no guard, so every frame with a touch during the static
	/// final state sets the trigger again.
	/// </summary>
	public void SetStopTrigger()
	{
		Debug.Log( "Stop Triggered" );
		envelop_animator_.SetTrigger( stop_trigger_ );
		stop_button_.SetActive( false );
	}
	
	/// <summary>
	/// If the sprite cache is not ready, it is initialised with -1 and then polled once per frame.
	/// Each card is then resolved from loadedParseObjects, has its texture requested and its item
	/// initialised. The bundle is unloaded with false before the state chain begins.
	/// </summary>
	private IEnumerator StartAnimation()
	{
		if ( !SpriteCache.Instance.is_ready_ )
		{
			SpriteCache.Instance.Init( -1 );
		}

		while ( !SpriteCache.Instance.is_ready_ )
		{
			yield return null;
		}

		PlayerMasterParseClass p_pmpc = ParseClass.loadedParseObjects[ card_1_id_ ] as PlayerMasterParseClass;
		SpriteCache.Instance.GetTexture( p_pmpc.id, true );
		card_1_.InitAsReward( p_pmpc );
		p_pmpc = ParseClass.loadedParseObjects[ card_2_id_ ] as PlayerMasterParseClass;
		SpriteCache.Instance.GetTexture( p_pmpc.id, true );
		card_2_.InitAsReward( p_pmpc );
		p_pmpc = ParseClass.loadedParseObjects[ card_3_id_ ] as PlayerMasterParseClass;
		SpriteCache.Instance.GetTexture( p_pmpc.id, true );
		card_3_.InitAsReward( p_pmpc );
		p_pmpc = ParseClass.loadedParseObjects[ card_4_id_ ] as PlayerMasterParseClass;
		SpriteCache.Instance.GetTexture( p_pmpc.id, true );
		card_4_.InitAsReward( p_pmpc );
		p_pmpc = ParseClass.loadedParseObjects[ card_5_id_ ] as PlayerMasterParseClass;
		SpriteCache.Instance.GetTexture( p_pmpc.id, true );
		card_5_.InitAsReward( p_pmpc );
		SpriteCache.Instance.UnloadBundle( false );
		yield return StartCoroutine( HandleIdleState() );
	}

	/// <summary>
	/// Lowers every looped source to 0.01, then starts the base ambient loop, but only when music
	/// is not muted.
	/// </summary>
	public void StartEnvelopeMusic()
	{
		if ( !AudioManager.instance.musicMute )
		{
			AudioManager.instance.SetMusicVolume( 0.01f );
			AudioManager.instance.M_BaseAmbientMusic.LoopedPlay();
		}
	}

	/// <summary>
	/// Sets the dim 0.22 spotlight alpha, reads the current state, fires Play and starts the music.
	/// It then yields each frame until the state is no longer idle.
	/// </summary>
	private IEnumerator HandleIdleState()
	{
		spotlight_material_center_.color = new Color( 1f, 1f, 1f, 0.22f );
		spotlight_material_left_.color = new Color( 1f, 1f, 1f, 0.22f );
		spotlight_material_right_.color = new Color( 1f, 1f, 1f, 0.22f );
		current_state_ =  envelop_animator_.GetCurrentAnimatorStateInfo( 0 ).nameHash;

		envelop_animator_.SetTrigger( play_trigger_ );
		StartEnvelopeMusic();

		while ( current_state_ == idle_state_ )
		{	
			current_state_ = envelop_animator_.GetCurrentAnimatorStateInfo( 0 ).nameHash;
			yield return null;
		}

		Debug.Log( "Idle finished" );
		yield return StartCoroutine( HandleBallsComeState() );
	}

	/// <summary>
	/// Raises the envelope camera to depth 2 for the rest of the run. A touch in this state, or in
	/// the spin state, calls SetOpenTrigger.
	/// </summary>
	private IEnumerator HandleBallsComeState()
	{
		envelop_camara_.depth = 2;
		current_state_ =  envelop_animator_.GetCurrentAnimatorStateInfo( 0 ).nameHash;

		while ( current_state_ == balls_come_state_ )
		{
			current_state_ = envelop_animator_.GetCurrentAnimatorStateInfo( 0 ).nameHash;

			if ( UICamera.touchCount != 0 )
			{
				SetOpenTrigger();
			}

			yield return null;
		}

		Debug.Log( "Balls Come finished" );
		yield return StartCoroutine( HandleSpinState() );
	}

	private IEnumerator HandleSpinState()
	{
		current_state_ = envelop_animator_.GetCurrentAnimatorStateInfo( 0 ).nameHash;

		while ( current_state_ == spin_state_ )
		{
			current_state_ = envelop_animator_.GetCurrentAnimatorStateInfo( 0 ).nameHash;

			if ( UICamera.touchCount != 0 )
			{
				SetOpenTrigger();
			}

			yield return null;
		}

		Debug.Log( "Spin finished" );
		yield return StartCoroutine( HandleExplodeState() );
	}

	/// <summary>
	/// There is no touch handling while exploding; this link only waits for the state to change.
	/// </summary>
	private IEnumerator HandleExplodeState()
	{
		current_state_ = envelop_animator_.GetCurrentAnimatorStateInfo( 0 ).nameHash;
		
		while ( current_state_ == explode_state_ )
		{
			current_state_ = envelop_animator_.GetCurrentAnimatorStateInfo( 0 ).nameHash;
			yield return null;
		}
		
		Debug.Log( "Static finished" );
		yield return StartCoroutine( HandleStaticFinalState() );
	}

	/// <summary>
	/// A touch during this state sets the Stop trigger.
	/// </summary>
	private IEnumerator HandleStaticFinalState()
	{
		current_state_ = envelop_animator_.GetCurrentAnimatorStateInfo( 0 ).nameHash;

		while ( current_state_ == static_final_state_ )
		{
			current_state_ = envelop_animator_.GetCurrentAnimatorStateInfo( 0 ).nameHash;
			
			if ( UICamera.touchCount != 0 )
			{
				SetStopTrigger();
			}
			
			yield return null;
		}
		
		Debug.Log( "Static final finished" );
		yield return StartCoroutine( HandleExitState() );
	}

	/// <summary>
	/// Reads the state before setting Reset, then waits for as long as the state is exit.
	/// </summary>
	private IEnumerator HandleExitState()
	{
		current_state_ = envelop_animator_.GetCurrentAnimatorStateInfo( 0 ).nameHash;
		envelop_animator_.SetTrigger( reset_trigger_ );

		while ( current_state_ == exit_state_ )
		{
			current_state_ = envelop_animator_.GetCurrentAnimatorStateInfo( 0 ).nameHash;
			yield return null;
		}
		Debug.Log( "Exit finished" );
		yield return StartCoroutine( HandleExitStaticState() );
	}

	/// <summary>
	/// As the chain's final step, it hides the 3D root and sets animation_ended_.
	/// </summary>
	private IEnumerator HandleExitStaticState()
	{
		current_state_ = balls_come_state_;

		while ( current_state_ == exit_static_state_ )
		{
			current_state_ = envelop_animator_.GetCurrentAnimatorStateInfo( 0 ).nameHash;
			yield return null;
		}
		ui_root_3d_.SetActive( false );
		animation_ended_ = true;
		Debug.Log( "Exit Static finished" );
	}

	/// <summary>
	/// Raises OnEnvelopOpened for callers outside this class; the null check skips the call when no
	/// handler is subscribed.
	/// </summary>
	public static void ThrowOnEnvelopOpened()
	{
		if ( OnEnvelopOpened != null )
			OnEnvelopOpened();
	}
}
