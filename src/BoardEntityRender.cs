using TMPro;
using UnityEngine;

public class BoardEntityRender : MonoBehaviour
{

	public const float FLOOR_OFFSET = 2.2f;
	public GameObject lightFighterPrefab;
	public GameObject heavyFighterPrefab;
	public GameObject carrierPrefab;
	public GameObject battleCruiserPrefab;
	public GameObject dreadnoughtPrefab;
	public GameObject commandShipPrefab;
	public GameObject negaspherePrefab;
	public GameObject minefieldPrefab;
	public GameObject blackHolePrefab;
	public GameObject searcherPrefab;
	public GameObject doomstarPrefab;
	public GameObject quantumShipPrefab;
	public GameObject longLancePrefab;
	public GameObject unknownShipPrefab;

	public AnimationCurve bankCurve;
	public AnimationCurve moveInCurve;

	public Canvas uiCanvas;
	public GameObject uiFighter;
	public GameObject uiPower;
	public GameObject uiQuantity;
	public TMP_Text powerLbl;

	public TMP_Text p1QuantityLbl;
	public GameObject p1QuantityGrp;

	public TMP_Text p2QuantityLbl;
	public GameObject p2QuantityGrp;

	ShipBaseRender shipBaseRender;
	public Material base_Neutral;
	public Material base_P1;
	public Material base_P2;
	Vector3 selectionPosition;
	GameObject ship;
	GameObject realShip;
	GameObject unknownShip;
	float accel = 0.05f;
	float maxSpeed = 0.3f;

   public BoardEntity boardEntity { get; private set; }
   public bool isAnimating { get; private set; }
	TurnActionMove animatingSubMove;
	bool isRotating;
	float speed;
	float startRotationMark;
	float initRotationTime;
	Quaternion shipStartRotation;
	Quaternion shipTargetRotation;
	int rotationDir;
	ShipInstanceRender[] shipInstanceRenders = new ShipInstanceRender[0];
	const int MINEFIELD_CONFLICT = 11;

   void Awake()
   {
		uiFighter.SetActive(false);
      uiQuantity.SetActive(false);
		uiPower.SetActive(false);
      int boardLayer = LayerMask.NameToLayer("BoardEntity");
      Transform[] allTransform = GetComponentsInChildren<Transform>(true);
      for(int x = 0; x < allTransform.Length; x++)
            {
         allTransform[x].gameObject.layer = boardLayer;
      }
   }

   public void Init(BoardEntity boardEntity)
   {
      this.boardEntity = boardEntity;
      UpdatePower();
      CreateShip();
      if (boardEntity.owner != null && Player.me.id == 1)
      {
         Vector3 euler = uiCanvas.transform.localRotation.eulerAngles;
         euler.y = -180f;
         uiCanvas.transform.localRotation = Quaternion.Euler(euler);
         Vector3 pos = uiCanvas.transform.localPosition;
         pos.z = -pos.z;
         uiCanvas.transform.localPosition = pos;
      }
      CustomUpdate();
   }

	void Update()
	{
		if (isRotating)
		{
			// Goes past 1 when a frame lands after initRotationTime and before the coroutine
			// clears isRotating; the result rests on how bankCurve evaluates past its last key.
			float percent = (Time.time - startRotationMark) / initRotationTime;
			ship.transform.localRotation = Quaternion.Lerp(shipStartRotation, shipTargetRotation, bankCurve.Evaluate(percent));
			for (int t = 0; t < shipInstanceRenders.Length; t++)
			{
				ShipInstanceRender shipInstanceRender = shipInstanceRenders[t];
				shipInstanceRender.transform.localRotation = shipInstanceRender.startRotation;
				// Banking runs at double speed, so the curve's full shape plays within the first
				// half of the turn. Each frame restarts from startRotation, so the tilt never
				// accumulates; rotationDir sets the side, up to 45 degrees.
				shipInstanceRender.transform.Rotate(Vector3.forward, bankCurve.Evaluate(percent * 2f) * 45f * rotationDir, Space.Self);
			}
		}
	}

	public void AnimateMove(BoardPosition targetPosition, BoardPosition nextTargetPosition, BoardPosition prevTargetPosition)
	{
		StartCoroutine(AnimateMoveCo(targetPosition, nextTargetPosition, prevTargetPosition));
	}
	System.Collections.IEnumerator AnimateMoveCo(BoardPosition targetPosition, BoardPosition nextTargetPosition, BoardPosition prevTargetPosition)
	{
      Debug.Log("AnimateMoveCo---targetPosition:" + targetPosition + ", nextTargetPosition:" +  nextTargetPosition);
		isAnimating = true;
		AudioManager.instance.PlayOneShotById("CapitalShip_Move");
		initRotationTime = GetTurnDuration();
		// Only the four axis directions are mapped; any other direction leaves targetVector3 at
		// the current forward, so no turn plays.
		BoardPosition targetDir = (targetPosition - boardEntity.position).ToDirection();
		Vector3 targetVector3 = ship.transform.forward;
		if (targetDir.x == 1 && targetDir.y == 0)
		{
			targetVector3 = Vector3.right;
		}
		else if (targetDir.x == -1 && targetDir.y == 0)
		{
			targetVector3 = Vector3.left;
		}
		else if (targetDir.x == 0 && targetDir.y == -1)
		{
			// Board y grows toward world -z (see CalculateBoardLocation), so y = -1 faces world
			// forward.
			targetVector3 = Vector3.forward;
		}
		else if (targetDir.x == 0 && targetDir.y == 1)
		{
			targetVector3 = Vector3.back;
		}

		Quaternion oldRotation = ship.transform.rotation;
		if (ship.transform.forward != targetVector3)
		{
			// Sets forward once to read the target local rotation, then restores the old rotation
			// so the turn can be interpolated from Update.
			shipStartRotation = ship.transform.localRotation;
			ship.transform.forward = targetVector3;
			shipTargetRotation = ship.transform.localRotation;
			ship.transform.localRotation = oldRotation;
			Vector3 newEuler = Quaternion.Lerp(shipStartRotation, shipTargetRotation, 0.1f).eulerAngles;
			// Samples 10% into the turn to learn which way the yaw moves, which sets the bank
			// side; the signed difference stays right across the wrap from 0 to 360.
			rotationDir = Mathf.DeltaAngle(newEuler.y, shipStartRotation.eulerAngles.y) > 0 ? 1 : -1;
			isRotating = true;
			startRotationMark = Time.time;
			for (int t = 0; t < shipInstanceRenders.Length; t++)
			{
				shipInstanceRenders[t].StartBanking();
			}
			yield return new WaitForSeconds(initRotationTime);
			isRotating = false;
			// Snaps to the exact heading so lerp error at the curve's end never builds up over
			// later moves.
			ship.transform.forward = targetVector3;
		}
		else
		{
			initRotationTime = 0f;
		}
		if (shipBaseRender != null)
		{
			shipBaseRender.StartMove();
		}
		Vector3 newPos = CalculateBoardLocation(targetPosition);
		float dist = Vector3.Distance(transform.position, newPos);
		// Longer moves take longer: a 5.3-unit one-tile step gives 0.7 + 0.265 = 0.965 s.
		float animTime = 0.7f + (dist / 20f);
		iTween.EaseType easeType = iTween.EaseType.linear;
		// A first step eases in and a last step eases out, so a multi-step path reads as one
		// glide; middle steps stay linear so speed is continuous between them.
		if (prevTargetPosition == null)
		{
			easeType = iTween.EaseType.easeInQuad;
		}
		else if (nextTargetPosition == null)
		{
			easeType = iTween.EaseType.easeOutQuad;
		}

		iTween.MoveTo(gameObject, iTween.Hash(
			"time", animTime,
			"easetype", easeType,
			"position", newPos,
			"oncomplete", "CompleteAnimateMove"));
		// Waits the tween's time rather than its oncomplete; isAnimating is cleared here.
		yield return new WaitForSeconds(animTime);
		isAnimating = false;
		if (shipBaseRender != null)
		{
			shipBaseRender.StopMove();
		}
	}

	public void AnimateIntoMinefield()
	{
		isAnimating = true;
		// Sub-tile 10 lifts the entity above the tile centre.
		Vector3 newPos = CalculateBoardLocation(boardEntity.position, 10);
		iTween.MoveTo(gameObject, iTween.Hash(
			"time", 1f,
			"easetype", iTween.EaseType.easeInOutQuad,
			"position", newPos,
			"oncomplete", "CompleteAnimateIntoMinefield"));
	}
	void CompleteAnimateIntoMinefield()
	{
		isAnimating = false;
	}

	public void AnimateConflictPrep(int subTileLocation)
	{
		isAnimating = true;
		Vector3 newPos = CalculateBoardLocation(boardEntity.position, subTileLocation);
		float animTime = 1f;
		// For sub-tile 11 this only shortens the move; CalculateBoardLocation treats 11 like the
		// tile centre.
		if (subTileLocation == MINEFIELD_CONFLICT)
		{
			animTime = 0.2f;
		}
		iTween.MoveTo(gameObject, iTween.Hash(
			"time", animTime,
			"easetype", iTween.EaseType.easeInOutQuad,
			"position", newPos,
			"oncomplete", "CompleteAnimateConflictPrep"));
	}
	void CompleteAnimateConflictPrep()
	{
		isAnimating = false;
	}

	public void AnimateConflict(int destroyedThisTurnCount)
	{
		if (boardEntity.state == BoardEntity.State.DESTROYED)
		{
			StartCoroutine(AnimConflictDestroyedCo(destroyedThisTurnCount));
		}
		else
		{
			StartCoroutine(AnimConflictAttackCo());
		}
	}
	System.Collections.IEnumerator AnimConflictAttackCo()
	{
		AudioManager.instance.PlayOneShotById(boardEntity.GetAttackSFX());
		yield break;
	}
	System.Collections.IEnumerator AnimConflictDestroyedCo(int destroyedThisTurnCount)
	{
		isAnimating = true;
		// Staggers explosions: each entity destroyed earlier this turn adds 0.2 s, so the first
		// waits 0.7 s and the third 1.1 s.
		yield return new WaitForSeconds(0.7f + (destroyedThisTurnCount * 0.2f));

		GameObject explosion = null;
		if (boardEntity.type == BoardEntity.Type.BATTLE_CRUISER)
		{
			explosion = AssetsManager.instance.GetNextExistingExplosion4();
		}
		else if (boardEntity.type == BoardEntity.Type.CARRIER)
		{
			explosion = AssetsManager.instance.GetNextExistingExplosion2();
		}
		else if (boardEntity.type == BoardEntity.Type.COMMAND_SHIP)
		{
			explosion = AssetsManager.instance.GetNextExistingExplosion1();
		}
		else if (boardEntity.type == BoardEntity.Type.DOOMSTAR)
		{
			explosion = AssetsManager.instance.GetNextExistingExplosion7();
		}
		else if (boardEntity.type == BoardEntity.Type.DREADNOUGHT)
		{
			explosion = AssetsManager.instance.GetNextExistingExplosion6();
		}
		else if (boardEntity.type == BoardEntity.Type.HEAVY_FIGHTER)
		{
			explosion = AssetsManager.instance.GetNextExistingExplosion3();
		}
		else if (boardEntity.type == BoardEntity.Type.LIGHT_FIGHTER)
		{
			explosion = AssetsManager.instance.GetNextExistingExplosion3();
		}
		else if (boardEntity.type == BoardEntity.Type.MINEFIELD)
		{
			explosion = AssetsManager.instance.GetNextExistingExplosion3();
		}
		else if (boardEntity.type == BoardEntity.Type.NEGASPHERE)
		{
			explosion = AssetsManager.instance.GetNextExistingExplosion5();
		}
		else
		{
			explosion = AssetsManager.instance.GetNextExistingExplosion4();
		}

		ParticleSystem prt = explosion.GetComponent<ParticleSystem>();

		// Hides the ship by scaling to zero. The explosion is parented afterwards with scale one,
		// so it inherits the zero scale; prefab particles in world simulation space still show.
		// CustomUpdate restores scale one.
		transform.localScale = Vector3.zero;
		explosion.transform.SetParent(transform);
		explosion.transform.localPosition = Vector3.zero;
		explosion.transform.localScale = Vector3.one;
		explosion.SetActive(true);
		AudioManager.instance.PlayOneShotById(boardEntity.GetExplosionSFX());
		yield return new WaitForSeconds(prt.duration);
		isAnimating = false;
	}

	public void AnimatePostConflict()
	{
		if (boardEntity.state != BoardEntity.State.DESTROYED)
		{
			isAnimating = true;
			Vector3 newPos = CalculateBoardLocation(boardEntity.position);
			iTween.MoveTo(gameObject, iTween.Hash(
				"time", 0.8f,
				"easetype", iTween.EaseType.easeInOutQuad,
				"position", newPos,
				"oncomplete", "CompleteAnimatePostConflict"));
		}
	}
	void CompleteAnimatePostConflict()
	{
		isAnimating = false;
	}


	public void AnimateActivation()
	{
		if (boardEntity.type == BoardEntity.Type.SEARCHER)
		{
			isAnimating = true;
			iTween.PunchScale(gameObject, iTween.Hash(
				"delay", 0.5f,
				"time", 1f,
				"amount", Vector3.one * 2f,
				"oncomplete", "CompleteAnimateActivation"));
		}
		else if (boardEntity.type == BoardEntity.Type.LONG_LANCE)
		{
			isAnimating = true;
			iTween.PunchScale(gameObject, iTween.Hash(
				"delay", 0.5f,
				"time", 1f,
				"amount", Vector3.one * 2f,
				"oncomplete", "CompleteAnimateActivation"));
		}
	}
	void CompleteAnimateActivation()
	{
		isAnimating = false;
	}

	void CreateShip()
	{
		switch (boardEntity.type)
		{
			case BoardEntity.Type.LIGHT_FIGHTER:
				realShip = Instantiate(lightFighterPrefab);
				break;

			case BoardEntity.Type.HEAVY_FIGHTER:
				realShip = Instantiate(heavyFighterPrefab);
				break;

			case BoardEntity.Type.CARRIER:
				realShip = Instantiate(carrierPrefab);
				break;

			case BoardEntity.Type.BATTLE_CRUISER:
				realShip = Instantiate(battleCruiserPrefab);
				break;

			case BoardEntity.Type.DREADNOUGHT:
				realShip = Instantiate(dreadnoughtPrefab);
				break;

			case BoardEntity.Type.COMMAND_SHIP:
				realShip = Instantiate(commandShipPrefab);
				break;

			case BoardEntity.Type.NEGASPHERE:
				realShip = Instantiate(negaspherePrefab);
				break;

			case BoardEntity.Type.MINEFIELD:
				realShip = Instantiate(minefieldPrefab);
				break;

			case BoardEntity.Type.BLACK_HOLE:
				realShip = Instantiate(blackHolePrefab);
				break;

			case BoardEntity.Type.SEARCHER:
				realShip = Instantiate(searcherPrefab);
				break;

			case BoardEntity.Type.DOOMSTAR:
				realShip = Instantiate(doomstarPrefab);
				break;
            case BoardEntity.Type.QUANTUM_SHIP:
                realShip = Instantiate(quantumShipPrefab);
                break;
            case BoardEntity.Type.LONG_LANCE:
                realShip = Instantiate(longLancePrefab);
                break;

		}

		if (realShip != null)
		{
         int boardLayer = LayerMask.NameToLayer("BoardEntity");
         Transform[] allTransform = realShip.GetComponentsInChildren<Transform>(true);
         for (int x = 0; x < allTransform.Length; x++)
         {
            allTransform[x].gameObject.layer = boardLayer;
         }

         realShip.transform.SetParent(transform);
			realShip.transform.localPosition = Vector3.zero;
			// Ships not owned by this client face the other way, so both fleets start toward each
			// other.
			realShip.transform.localRotation = boardEntity.owner == null || boardEntity.owner.IsMe() ? Quaternion.identity : Quaternion.Euler(new Vector3(0f, 180f, 0f));
			ship = realShip;
			if (boardEntity.owner != null)
			{
				shipBaseRender = ship.GetComponent<ShipBaseRender>();
				// Searches the whole entity, picking up ShipInstanceRenders under the real ship
				// even while it is inactive.
				shipInstanceRenders = transform.GetComponentsInChildren<ShipInstanceRender>(true);
				if (!boardEntity.owner.IsMe())
				{
					// The real ship stays hidden behind a generic model so the opponent's type is
					// not shown; UpdateVisibility swaps them when it can be seen.
					realShip.SetActive(false);
					unknownShip = Instantiate(unknownShipPrefab);
					unknownShip.transform.SetParent(ship.transform.parent);
					unknownShip.transform.localPosition = ship.transform.localPosition;
					unknownShip.transform.localRotation = ship.transform.localRotation;
					ship = unknownShip;
					UpdateDirection();
				}
			}
			UpdateVisibility();
		}
	}

	public void UpdateVisibility()
	{
		// Opponent pieces still in setup are hidden entirely, not even as the generic model.
		if (boardEntity.owner != null && !boardEntity.owner.IsMe() && boardEntity.state == BoardEntity.State.SELECTION)
		{
			realShip.SetActive(false);
			unknownShip.SetActive(false);
			return;
		}
		if (boardEntity.CanPlayerSee(Player.me))
		{
			realShip.SetActive(true);
			if (unknownShip != null)
			{
				// Carries the heading across the swap so revealing or hiding a ship never makes it
				// jump to a different facing.
				realShip.transform.rotation = unknownShip.transform.rotation;
				unknownShip.SetActive(false);
			}
			ship = realShip;
		}
		else
		{
			realShip.SetActive(false);
			if (unknownShip != null)
			{
				unknownShip.SetActive(true);
				unknownShip.transform.rotation = realShip.transform.rotation;
				ship = unknownShip;
			}
		}
		UpdateShipTextures();
		UpdatePower();
		UpdateFighterStatus();
	}
	public void UpdateFighterStatus()
	{
		uiFighter.SetActive(false);
		if (boardEntity.isKnownFighter && boardEntity.state == BoardEntity.State.HIDDEN)
		{
			uiFighter.SetActive(true);
		}
	}
   void UpdateShipTextures()
   {
      ShipMeshRender[] shipRenders = realShip.GetComponentsInChildren<ShipMeshRender>();
      for (int x = 0; x < shipRenders.Length; x++)
      {
         UpdateShipTexture(shipRenders[x]);
      }
      if (unknownShip != null)
      {
         shipRenders = unknownShip.GetComponentsInChildren<ShipMeshRender>();
         for (int x = 0; x < shipRenders.Length; x++)
         {
            UpdateShipTexture(shipRenders[x]);
         }
      }
   }

	void UpdateShipTexture(ShipMeshRender shipRender)
	{
		if (boardEntity.owner != null)
		{
			// The flag is true when the side that does not own the piece cannot see it and it is
			// not in selection.
			shipRender.UpdateTexture(boardEntity.owner, (boardEntity.owner.IsMe() && !boardEntity.CanPlayerSee(Player.me.GetOpponent()) || !boardEntity.owner.IsMe() && !boardEntity.CanPlayerSee(Player.me)) && boardEntity.state != BoardEntity.State.SELECTION);
		}
	}

	float GetTurnDuration()
	{
		// Unseen ships use a generic time so turn speed cannot reveal their type, except known
		// fighters, which use the fighter-class time.
		if (boardEntity.CanPlayerSee(Player.me))
		{
			switch (boardEntity.type)
			{
				case BoardEntity.Type.COMMAND_SHIP:
					return 0.5f;
				case BoardEntity.Type.LIGHT_FIGHTER:
					return 0.3f;
				case BoardEntity.Type.HEAVY_FIGHTER:
					return 0.4f;
				case BoardEntity.Type.CARRIER:
					return 0.8f;
				case BoardEntity.Type.BATTLE_CRUISER:
					return 0.6f;
				case BoardEntity.Type.DREADNOUGHT:
					return 0.8f;
				case BoardEntity.Type.NEGASPHERE:
					return 1f;
				default:
					return 0.7f;
			}
		}
		if (boardEntity.isKnownFighter)
		{
			return 0.4f;
		}
		return 0.7f;
	}

	void UpdatePower()
	{
		if (boardEntity.CanPlayerSee(Player.me))
		{
			string label = boardEntity.GetPowerIconLabel();
			if (label.Length > 0)
			{
				uiPower.SetActive(true);
				powerLbl.text = boardEntity.GetPowerIconLabel();

				Color col = powerLbl.color;
				// Half alpha marks a piece this player sees but the opponent does not.
				if (boardEntity.CanPlayerSee(Player.me.GetOpponent()) || boardEntity.state == BoardEntity.State.SELECTION)
				{
					col.a = 1f;
				}
				else
				{
					col.a = 0.5f;
				}
				powerLbl.color = col;
			}
			else
			{
				uiPower.SetActive(false);
			}
		}
		else
		{
			// Only the text is cleared here; uiPower's active state stays as last set.
			powerLbl.text = string.Empty;
		}
	}

	public void ToggleQuantity(bool isVisible)
	{
		uiQuantity.SetActive(isVisible);
	}
	public void UpdateQuantity(int amount)
	{
		// Owner id 0 uses the p1 group, any other id the p2 group; owner must be non-null.
		if (boardEntity.owner.id == 0)
		{
			p1QuantityGrp.SetActive(true);
			p2QuantityGrp.SetActive(false);
			p1QuantityLbl.text = "x" + amount.ToString();
		}
		else
		{
			p2QuantityGrp.SetActive(true);
			p1QuantityGrp.SetActive(false);
			p2QuantityLbl.text = "x" + amount.ToString();
		}
	}

	public void SetSelectionPosition(Vector3 pos)
	{
		selectionPosition = pos;
		ResetToSelectionPosition();
	}
	public void ResetToSelectionPosition()
	{
		transform.position = selectionPosition;
	}

	Vector3 CalculateBoardLocation(BoardTile boardTile, int subTileLocation = -1)
	{
		return CalculateBoardLocation(boardTile.position, subTileLocation);
	}
	Vector3 CalculateBoardLocation(BoardPosition boardPosition, int subTileLocation = -1)
	{
		if (boardPosition == null)
		{
			if (boardEntity.state == BoardEntity.State.SELECTION)
			{
				if (boardEntity.owner == Player.me)
				{
					return selectionPosition;
				}
				// Pieces with no board position are parked far above the board, out of view,
				// except for this player's own pieces in selection.
				return new Vector3(0f, 10000f, 0f);
			}
			return new Vector3(0f, 10000f, 0f);
		}
		// Tiles are 5.3 units apart; board y maps to world -z. Position (2, 3) gives (10.6, 2.2,
		// -15.9).
		Vector3 pos = new Vector3(boardPosition.x * GameRender.TILE_SIZE, FLOOR_OFFSET, -boardPosition.y * GameRender.TILE_SIZE);
		if (subTileLocation == 0)
		{
			// Sub-tile offsets are a third of a tile, about 1.77 units. Codes other than 0 to 3
			// and 10 leave the tile centre.
			pos.x -= GameRender.TILE_SIZE / 3f;
		}
		else if (subTileLocation == 1)
		{
			pos.x += GameRender.TILE_SIZE / 3f;
		}
		else if (subTileLocation == 2)
		{
			pos.x -= GameRender.TILE_SIZE / 3f;
			pos.z += GameRender.TILE_SIZE / 3f;
		}
		else if (subTileLocation == 3)
		{
			pos.x -= GameRender.TILE_SIZE / 3f;
			pos.z -= GameRender.TILE_SIZE / 3f;
		}
		else if (subTileLocation == 10)
		{
			pos.y += GameRender.TILE_SIZE / 1.5f;
		}
		return pos;
	}

	void UpdateDirection()
	{
		Vector3 targetVector3 = Vector3.forward;
		if (boardEntity.direction.x == 1 && boardEntity.direction.y == 0)
		{
			targetVector3 = Vector3.right;
		}
		else if (boardEntity.direction.x == -1 && boardEntity.direction.y == 0)
		{
			targetVector3 = Vector3.left;
		}
		else if (boardEntity.direction.x == 0 && boardEntity.direction.y == -1)
		{
			targetVector3 = Vector3.forward;
		}
		else if (boardEntity.direction.x == 0 && boardEntity.direction.y == 1)
		{
			targetVector3 = Vector3.back;
		}
		ship.transform.forward = targetVector3;
	}
	public void CustomUpdate()
	{
		// Restores scale after the explosion set it to zero.
		transform.localScale = Vector3.one;
		transform.position = CalculateBoardLocation(boardEntity.position);
		UpdateDirection();
		UpdatePower();
   }
  

}
