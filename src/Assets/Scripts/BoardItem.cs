/*
 * Drives one piece's visuals on the board for a UnitManager: placement and death animations, the
 * HP bar, the promotion effect, cycling status-effect icons and target arrows. Init must be called
 * first. It links the unit back to this object and starts SetBoard, which writes the side and
 * square into the unit and hands it to BoardManager.SetUnit only after its fade-in. While
 * AIManager.IsThinking is set, the object is created inactive and HP bar updates are skipped, so
 * the search's trial moves show nothing. Coroutines are started on the BoardManager because this
 * object may be inactive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;//リスト使うための名前空間

/// <summary>
/// 盤面上のコマに設定したりするやつです。
/// </summary>
public class BoardItem : MonoBehaviour
{
	BoardManager boardManager;

	[SerializeField] SpriteRenderer spriteRenderer;
	[SerializeField] SpriteRenderer pieceTypeIcon;
    [SerializeField] SpriteRenderer hpBar;
    [SerializeField] Sprite gaugeGreen;
    [SerializeField] Sprite gaugeRed;
    //　コマの情報
    public UnitManager unitManager;
	// 敵か味方かのフラグ
	public bool isPlayer;
	// 設置情報
	public int x;
	public int y;
	[SerializeField] GameObject disp;

	/// <summary>
	/// Length in seconds of the placement fade-in; the piece shrinks from StartScale times its
	/// size.
	/// </summary>
	const float MoveTime = 0.2f;
	const float StartScale = 1.2f;
	public const float DeadTime = 0.5f;

	[SerializeField] EffectAnimation normalAttack;
	[SerializeField] GameObject nariEffectAnimation;
	[SerializeField] SpriteRenderer nariIcon;

	[SerializeField] GameObject animations;
	EffectAnimation skillEffectAnimation;

    [SerializeField] Animator baseAnimator;
    [SerializeField] Animator animator;
    [SerializeField] SpriteRenderer skillIcon;
    /// <summary>
    /// Status effect whose icon is shown; None when no icon is up.
    /// </summary>
    int currentEffectId = (int)StatusEffectCategory.None;

    [SerializeField] GameObject playerArrowRot;
    [SerializeField] SpriteRenderer playerArrowSprite;
    [SerializeField] GameObject enemyArrowRot;
    [SerializeField] SpriteRenderer enemyArrowSprite;
    [SerializeField] GameObject arrowAnimation;

    public void Init(BoardManager boardManager, UnitManager unitManager, bool isPlayer, int x, int y)
	{
		this.boardManager = boardManager;
		this.unitManager = unitManager;
		this.isPlayer = isPlayer;
		this.x = x;
		this.y = y;

        UnitManager.GetBoardSprite(unitManager.unitId, spriteRenderer);
		pieceTypeIcon.sprite = UnitManager.GetPieceSpriteWithRare(unitManager.unitId);
		name = (isPlayer ? "Player_" : "Enemy_") + unitManager.pieceType + "_X" + x + "_Y" + y;
		// Links the unit to this visual and records its world position at creation.
		unitManager.boardItem = this;
		unitManager.boardItemPos = transform.position;

        SetHpBar();
		SetNariIcon(false);

        // Started on the BoardManager so it still runs after Init deactivates this object during
        // AI thinking.
        boardManager.StartCoroutine(SetBoard());
		gameObject.SetActive(!AIModeLayoutUpdate());

	}

	/// <summary>
	/// True while the AI search runs; used to skip visual work.
	/// </summary>
	private bool AIModeLayoutUpdate()//便利すぎるので
	{
		//AIの思考中だったら必要なコマのみ作成してDestoryする
		return AIManager.IsThinking;
	}

	void Update()
	{
		//非表示状態だった場合は何もしない
		if(!disp.activeSelf)
		{
			return;
		}
        // Icons are only advanced while the display object is active.
        UpdateSkillIcon();
	}

    /// <summary>
    /// HPbarの大きさをHP量に応じて変更。
    /// </summary>
    public void SetHpBar()
    {
        if (AIModeLayoutUpdate())
        {
            return;
        }
        Vector3 localScale = hpBar.transform.localScale;
        // Width follows the HP fraction, and the bar is shifted by 0.332 times the missing
        // fraction, e.g. half HP gives scale 0.5 and offset 0.166; at 30% or less, the red sprite
        // is used.
        localScale.x = (float)unitManager.hp / (float)unitManager.hpMax;
        hpBar.transform.localScale = localScale;

        Vector3 pos = hpBar.transform.localPosition;
        pos.z = 0.332f * (1.0f - localScale.x);
        hpBar.transform.localPosition = pos;

        hpBar.sprite = localScale.x <= 0.3f ? gaugeRed : gaugeGreen;
    }

	public void Dead()
	{
		// Run on the BoardManager for the same reason as SetBoard.
		boardManager.StartCoroutine(SetDead());
	}

	public void Promote()
	{
		// Promotion shifts the piece type by 8; the effect plays only when animation is on.
		unitManager.pieceType += 8;

		if(boardManager.IsAnimation)
		{
			StartNariEffectAnimation();
		}
	}

	public void SetNariPieceIcon()
	{
		pieceTypeIcon.sprite = UnitManager.GetPieceSpriteWithRareAndNari(unitManager.unitId);
	}

	/// <summary>
	/// 設置エフェクト
	/// </summary>
	/// <returns></returns>
	IEnumerator SetBoard()
	{
		//アニメーション
		bool isAnimation = boardManager.IsAnimation;
		if(isAnimation)
		{
			float time = 0;
			Vector3 startScale = transform.localScale * StartScale;
			Vector3 endScale = transform.localScale;

			// Scales from 1.2 times down to normal size while alpha rises from 0 to 1; time is
			// clamped so the last frame lands exactly on t = 1.
			while(time < MoveTime)
			{
				time += Time.deltaTime;
				if(time > MoveTime)
				{
					time = MoveTime;
				}
				float t = time / MoveTime;
				transform.localScale = Vector3.Lerp(startScale, endScale, t);

				spriteRenderer.color = new Color(1.0f, 1.0f, 1.0f, t);

				yield return null;
			}
		}
		else
		{
			spriteRenderer.color = Color.white;
		}

		// The unit takes its side and square only now, after the animation, and only then is
		// registered with the board.
		unitManager.isPlayer = isPlayer;
		unitManager.x = x;
		unitManager.y = y;

		boardManager.StartCoroutine(boardManager.SetUnit(unitManager));
	}

	/// <summary>
	/// 死亡エフェクト
	/// </summary>
	/// <returns></returns>
	IEnumerator SetDead()
	{
		bool isAnimation = boardManager.IsAnimation;
		if(isAnimation)
		{
			SoundManager.PlaySe("defeat");

			float time = 0;

			while(time < DeadTime)
			{
				time += Time.deltaTime;
				if(time > DeadTime)
				{
					time = DeadTime;
				}
				float t = time / DeadTime;
                // Shrinks to zero and spins one full turn about y while fading out over DeadTime.
                transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, t);
                transform.localEulerAngles = Vector3.Lerp(Vector3.zero, Vector3.up * 360, t);

				//色変え
				spriteRenderer.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - t);

				yield return null;
			}
		}

		//AIの思考中状態でかつ読みに必要なコマだったら消する
		if(!AIModeLayoutUpdate() || boardManager.gameInfo.turn < AIManager.ThinkStartTurn)
		{
            // Destroyed when no search is running or when the turn is earlier than the search's
            // start turn; otherwise the object is kept.
            Object.DestroyImmediate(gameObject);
		}
	}

	public void StartNormalAttackAnimation()
	{
		SoundManager.PlaySe("attack");
		normalAttack.Play();
	}

	public bool NowNormalAttackAnimation()
	{
		return normalAttack.gameObject.activeSelf;
	}

	public void StartNariEffectAnimation()
	{
		SoundManager.PlaySe("nari");
		nariEffectAnimation.SetActive(true);
	}

	public bool NowNariEffectAnimation()
	{
		return nariEffectAnimation.activeSelf;
	}

	public void SetNariIcon(bool disp)
	{
		nariIcon.gameObject.SetActive(disp);
	}

	/// <summary>
	/// ステータス効果用エフェクトアニメーションを再生する
	/// </summary>
	/// <param name="skillId"></param>
	public void PlaySkillEffectAnimation(int skillId, string extraString)
	{
		// Only one skill effect exists at a time, so the previous one is destroyed first.
		if(skillEffectAnimation != null)
		{
			Object.Destroy(skillEffectAnimation.gameObject);
			skillEffectAnimation = null;
		}

		// The prefab path is built from skillId plus extraString; a missing prefab, or one without
		// EffectAnimation, plays nothing, but the sound below still runs.
		Object prefab = Resources.Load("Skill Effect/Prefabs/Skill Effect " + skillId + extraString);
		GameObject go = prefab != null ? Instantiate(prefab) as GameObject : null;
		if(go != null)
		{
			skillEffectAnimation = go.GetComponent<EffectAnimation>();

			if(skillEffectAnimation != null)
			{
				skillEffectAnimation.transform.parent = animations.transform;
				skillEffectAnimation.transform.localEulerAngles = Vector3.zero;
				skillEffectAnimation.transform.localPosition = Vector3.zero;

				skillEffectAnimation.Play();
			}
		}

		int soundEffectId = UnitManager.StatusEffect.GetEffectId((StatusEffectCategory)skillId);
		// Sound plays only for a positive effect id.
		if(soundEffectId > 0)
		{
			SoundManager.PlaySe("skilleffect_" + soundEffectId);
		}
	}

	public bool NowSkillEffectAnimation()
	{
		return skillEffectAnimation != null && skillEffectAnimation.gameObject.activeSelf;
	}

    private void UpdateSkillIcon()
    {
        // Advances when the icon is hidden or the unit has lost the shown effect, so icons cycle
        // as effects come and go.
        if(!skillIcon.gameObject.activeSelf || !unitManager.HasEffectId(currentEffectId))
        {
            SetNextSkillIcon();
        }
    }

    public void SetNextSkillIcon()
    {
        // None from GetNextEffectId hides the icon and resets the shown id.
        int nextEffectId = unitManager.GetNextEffectId(currentEffectId);
        if(nextEffectId != (int)StatusEffectCategory.None)
        {
            SetSkillIcon(nextEffectId);
        }
        else
        {
            skillIcon.gameObject.SetActive(false);
            currentEffectId = (int)StatusEffectCategory.None;
        }
    }
    private void SetSkillIcon(int effectId)
    {
        currentEffectId = effectId;
        skillIcon.sprite = Resources.Load<Sprite>("Skill Effect/Skill Icon/status_" + effectId);
        skillIcon.gameObject.SetActive(true);

        // Starts the icon animation at the base animator's normalized time so the two stay in
        // step.
        animator.Play("Skill Icon", -1, baseAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
    }

    public void SetTargetArrow(bool isPlayer, Vector3 enemyPos, bool animation)
    {
        Vector3 myPos = transform.position;
        myPos.y = 0;
        enemyPos.y = 0;

        float x = (enemyPos.x - myPos.x) / BoardManager.MassSize;//0.5f猫
        float z = (enemyPos.z - myPos.z) / BoardManager.MassSize;//先を丸める
        // The offset is measured in squares on the ground plane; dis is half its length and angle
        // is the yaw from +z toward +x. For example, a target two squares straight ahead gives x
        // 0, z 2, dis 1 and angle 0.
        float dis = Mathf.Sqrt(x * x + z * z) * 0.5f;//どれくらいSpriteを伸ばすか
        float angle = Mathf.Atan2(x, z) * Mathf.Rad2Deg;//角度計算してみまーす

        SpriteRenderer mySprite = isPlayer ? playerArrowSprite : enemyArrowSprite;
        SpriteRenderer enemySprite = !isPlayer ? playerArrowSprite : enemyArrowSprite;
        GameObject myRot = isPlayer ? playerArrowRot : enemyArrowRot;
        GameObject enemyRot = !isPlayer ? playerArrowRot : enemyArrowRot;

        SetArrowScale(mySprite, dis);
        SetArrowScale(enemySprite, dis);
        myRot.transform.localEulerAngles = new Vector3(0, angle, 0);
        // The arrow on the other piece points back, so its yaw is turned 180 degrees and it is
        // placed at enemyPos.
        enemyRot.transform.localEulerAngles = new Vector3(0, angle + 180, 0);
        myRot.transform.localPosition = Vector3.zero;
        enemyRot.transform.position = enemyPos;


        myRot.SetActive(true);
        enemyRot.SetActive(true);

        if (animation)
        {
            // The animation sits at the midpoint between the two pieces.
            arrowAnimation.transform.position = myPos + ((enemyPos - myPos) * 0.5f);
            arrowAnimation.SetActive(true);
        }
    }
    private void SetArrowScale(SpriteRenderer arrowSprite, float scale)
    {
        arrowSprite.size = new Vector2(arrowSprite.size.x, scale);
        // Sets the sprite height to scale and shifts its local x by (scale - 1) / 2, e.g. scale 2
        // shifts 0.5 and scale 1 stays centred.
        arrowSprite.transform.localPosition = new Vector3((scale - 1.0f) * 0.5f, 0, 0);
    }
    public void ResetTargetArrow()
    {

        // Hides both arrows; the arrow animation object is left as it is.
        playerArrowRot.SetActive(false);
        enemyArrowRot.SetActive(false);
    }
    public bool GetArrowAnimationActive()
    {
        return arrowAnimation.activeSelf;
    }
}
