/*
 * Turns mouse and keyboard input into board actions for the local player, one frame at a time from
 * Update. Each frame it first derives single-click and double-click flags from button timing, then
 * branches on the game state. During placement, ProcessBoardEntityInteraction drags, swaps and
 * click-places pieces. During play, it selects an own piece, highlights the tiles it can reach
 * along with black-hole warp directions, and extends or submits the turn's move sequence through
 * Game. Three raycast helpers resolve what lies under the cursor on the entity, tile and floor
 * layers, and selection and drag state lives in fields that persist between frames until a
 * mouse-up or a reset clears them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using I2.Loc;

public class InputManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake; if several instances awake, the last one wins.
	/// </summary>
	public static InputManager instance;

	public GameUIManager gameUIManager;
	public Camera cam;


	// placement mode

	private BoardTileRender currentBoardTileRender;
	/// <summary>
	/// Set only when two actable pieces share a tile; while it is set, tile clicks act on this
	/// piece instead of needing a single own piece on the tile.
	/// </summary>
	private BoardEntityRender currentSpecialBoardEntityRender;

	/// <summary>
	/// Piece being dragged in placement mode; non-null from the mouse-down that grabbed it until
	/// the next mouse-up.
	/// </summary>
	private BoardEntityRender draggingBoardEntityRender;
	/// <summary>
	/// Piece picked for click-placement: a later press on empty space places it on the hovered
	/// tile, and after a successful place the next unplaced piece of the same type takes its place.
	/// </summary>
	private BoardEntityRender selectedPlacementBoardEntityRender;

	/// <summary>
	/// Tile marked selected by a quick click on a piece in placement mode; it is unselected on the
	/// next press over a piece.
	/// </summary>
	private BoardTileRender placementSelectedBoardTileRender;

	/// <summary>
	/// Board position the dragged piece held when grabbed; a swapped piece is moved here while the
	/// dragged one hovers over its tile.
	/// </summary>
	private BoardPosition placementDraggingBoardEntityPreviousPosition;

	/// <summary>
	/// Piece moved aside by a drag-over swap, and the position it came from, so the swap can be
	/// undone when the cursor leaves that tile.
	/// </summary>
	private BoardEntity displacedBoardEntity;
	private BoardPosition displacedBoardEntityPreviousPosition;

	/// <summary>
	/// Offset from the floor hit point to the piece's position at grab time, so the piece keeps its
	/// place relative to the cursor instead of jumping to it.
	/// </summary>
	private Vector3 draggingBoardEntityRenderPositionDiff;

	/// <summary>
	/// Own piece whose move sequence is being built; AddSequenceEntry records moves for it.
	/// </summary>
	private BoardEntity movingEntity;
	/// <summary>
	/// Times of the last left press and release, used for the click and double-click windows and
	/// for the drag lift.
	/// </summary>
	private float lastMouseDownTime;
	private float lastMouseUpTime;
	/// <summary>
	/// True only on the frame of the release that produced it, since Update clears both flags
	/// first.
	/// </summary>
	private bool isValidClick;
	private bool isValidDoubleClick;
	private BoardTileRender lastClickedBoardTileRender;

	/// <summary>
	/// Moves the moving piece can take next; a click on one of their end tiles extends the
	/// sequence.
	/// </summary>
	private List<TurnActionMove> possibleSequenceEntries = new List<TurnActionMove>();

	/// <summary>
	/// Set when a press placed the click-selected piece; the following release reads it to move on
	/// to the next piece of that type, then clears it.
	/// </summary>
	private bool hasSuccessfullyClickPlaced;

	private enum BoardEntityMovementMode { Placement, Cheat };

	private void Awake() {
		instance = this;
	}

	/// <summary>
	/// Casts a ray from the camera through the mouse onto the BoardEntity layer only. A hit returns
	/// true even when the object has no BoardEntityRender, so the out value can be null on success.
	/// </summary>
	private bool GetBoardEntityAtScreenPosition(out BoardEntityRender boardEntityRender) {
		RaycastHit hit;
		if(Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, float.MaxValue, 1 << LayerMask.NameToLayer("BoardEntity"))) {
			if(hit.transform) {
				boardEntityRender = hit.transform.gameObject.GetComponent<BoardEntityRender>();
				return true;
			}
		}
		boardEntityRender = null;
		return false;
	}

	/// <summary>
	/// Same lookup on the BoardTile layer; a true result can still give a null tile, which is why
	/// the play path also checks the out value.
	/// </summary>
	private bool GetBoardTileAtScreenPosition(out BoardTileRender boardTileRender) {
		RaycastHit hit;
		if(Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, float.MaxValue, 1 << LayerMask.NameToLayer("BoardTile"))) {
			if(hit.transform) {
				boardTileRender = hit.transform.gameObject.GetComponent<BoardTileRender>();
				return true;
			}
		}
		boardTileRender = null;
		return false;
	}


	/// <summary>
	/// Gives the world point where the cursor ray meets the Floor layer, used to move a dragged
	/// piece and to compute its grab offset; on a miss the position is Vector3.zero.
	/// </summary>
	private bool GetFloorPositionAtScreenPosition(out Vector3 position) {
		RaycastHit hit;
		if(Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, float.MaxValue, 1 << LayerMask.NameToLayer("Floor"))) {
			if(hit.transform) {
				position = hit.point;
				return true;
			}
		}
		position = Vector3.zero;
		return false;
	}

	/// <summary>
	/// Removes the valid-path highlight from every current candidate tile before emptying the list,
	/// because after Clear those tiles could no longer be found; then appends the chosen move to
	/// the game's current turn action for the moving piece.
	/// </summary>
	private void AddSequenceEntry(TurnActionMove newSequenceEntry) {
		for(int i = 0, _count= possibleSequenceEntries.Count; i < _count; i++) {
			TurnActionMove move = possibleSequenceEntries[i];
			GameRender.instance.GetBoardTileRenderByPosition(move.endPosition).SetPathState(BoardTileRender.PathState.None);
		}
		possibleSequenceEntries.Clear();
		Game.instance.AddTurnActionMove(movingEntity, newSequenceEntry);
	}

	/// <summary>
	/// Drops the special-piece choice, the UI selection, the candidate moves and the game's pending
	/// turn action, so the next click starts a fresh sequence.
	/// </summary>
	private void ResetCurrentTurnSequence() {
		currentSpecialBoardEntityRender = null;
		gameUIManager.OnSelectedBoardEntity(null);
		possibleSequenceEntries.Clear();
		Game.instance.ClearCurrentTurnAction();
	}

	/// <summary>
	/// Runs every frame; nothing happens without a game or while any UI window is open.
	/// </summary>
	private void Update() {
		if(Game.instance == null) {
			return;
		}

		if(MiroRix.UI.WindowManager.instance.GetCurrentWindows().Count > 0) {
			return;
		}

		#region Pause / Back button
		// Escape first cancels a move sequence in progress, and opens the pause window only when
		// none is pending; either way the frame ends here.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			if(Game.instance.state == Game.State.IN_PROGRESS && Game.instance.currentTurnAction != null) {
				ResetCurrentTurnSequence();
			} else {
				MiroRix.UI.WindowManager.instance.OpenWindow<GamePausedWindow>();
			}
			return;
		}
		#endregion

		#region Mouse Handling
		// A release counts as a double click when it lands on the same tile as the previous
		// release within 0.7 s; otherwise it is a single click when the button was held under 0.4
		// s. Example: releases on tile A at 5.0 s and 5.5 s give a double click; a press at 8.0 s
		// released on another tile at 8.3 s gives a click.
		isValidClick = false;
		isValidDoubleClick = false;
		if(Input.GetMouseButtonDown(0)) {
			lastMouseDownTime = Time.time;
		}
		if(Input.GetMouseButtonUp(0)) {
			BoardTileRender clickedBoardTileRender;
			GetBoardTileAtScreenPosition(out clickedBoardTileRender);
			if(clickedBoardTileRender == lastClickedBoardTileRender && Time.time - lastMouseUpTime < 0.7f) {
				isValidDoubleClick = true;
			} else if(Time.time - lastMouseDownTime < 0.4f) {
				isValidClick = true;
			}
			// Stored even when null, so two releases off the board within 0.7 s also count as a
			// double click.
			lastClickedBoardTileRender = clickedBoardTileRender;

			lastMouseUpTime = Time.time;
		}
		#endregion

		switch(Game.instance.state) {
		case Game.State.PLACEMENT:
			ProcessBoardEntityInteraction(BoardEntityMovementMode.Placement);

			break;
		case Game.State.IN_PROGRESS:
			// Play input is ignored while the developer panel is open.
			if(OverlayUIManager.instance.devPanel.gameObject.activeSelf) {
				return;
			}

			#region Debug Info
			BoardEntityRender boardEntityRender;
			if(Input.GetKeyDown(KeyCode.LeftShift)) {
				if(GetBoardEntityAtScreenPosition(out boardEntityRender)) {
					Debug.Log("BoardEntity:" + boardEntityRender.boardEntity);
				}
			}
			#endregion

			// Hover from the previous frame is cleared before any early return, so it does not
			// linger while the player waits for a turn.
			if(currentBoardTileRender != null && currentBoardTileRender.hoverState != BoardTileRender.HoverState.None) {
				currentBoardTileRender.SetHoverState(BoardTileRender.HoverState.None);
				currentBoardTileRender = null;
			}

			// No selection while a turn action is playing out, after the game ends, or on the
			// opponent's turn.
			if(Game.instance.isProcessingTurnAction) {
				return;
			}

			if(Game.instance.IsGameOver()) {
				return;
			}

			if(!Game.instance.IsMyTurn()) {
				return;
			}

			bool hasSpecialBoardEntity = false;
			List<TurnAction> validBoardEntitiesToAct = Game.instance.GetValidBoardEntitiesToAct(Player.me);
			// Two actable pieces on one tile cannot be told apart by tile, so the player must
			// press on one of the pieces' colliders. Pressing on either resets the sequence, makes
			// it the special piece and highlights every move it returns, retreats included, then
			// ends the frame.
			if(validBoardEntitiesToAct.Count == 2 && validBoardEntitiesToAct[0].boardEntity.position == validBoardEntitiesToAct[1].boardEntity.position) {

				hasSpecialBoardEntity = true;
				if(GetBoardEntityAtScreenPosition(out boardEntityRender) && Input.GetMouseButtonDown(0)) {
					ResetCurrentTurnSequence();
					if(validBoardEntitiesToAct.Exists((TurnAction action) => action.boardEntity == boardEntityRender.boardEntity)) {
						currentSpecialBoardEntityRender = boardEntityRender;
						movingEntity = currentSpecialBoardEntityRender.boardEntity;
						gameUIManager.OnSelectedBoardEntity(movingEntity);
						possibleSequenceEntries = movingEntity.GetPossibleActionMoves();
						for(int i = 0, _count= possibleSequenceEntries.Count; i < _count; i++) {
							TurnActionMove move = possibleSequenceEntries[i];
							GameRender.instance.GetBoardTileRenderByPosition(move.endPosition).SetPathState(BoardTileRender.PathState.Valid);
						}
						return;
					}
				}
			}

			// Tile handling runs in the normal case, or once a special piece has been chosen;
			// until then tile clicks do nothing.
			if(!hasSpecialBoardEntity || currentSpecialBoardEntityRender != null) {
				BoardTileRender selectedBoardTileRender;
				if(GetBoardTileAtScreenPosition(out selectedBoardTileRender) && selectedBoardTileRender != null) {
					BoardPosition selectedBoardPosition = selectedBoardTileRender.boardPosition;

					var boardEntitiesAtPosition = Game.instance.board.GetBoardEntitiesByPositionAndPlayer(selectedBoardPosition, Player.me);

					// Defaults to the special piece, overridden when the tile holds exactly one
					// own piece; with zero or several own pieces and no special piece, nothing is
					// selected.
					BoardEntity selectedBoardEntity = currentSpecialBoardEntityRender != null ? currentSpecialBoardEntityRender.boardEntity : null;
					if(boardEntitiesAtPosition.Count == 1) {
						selectedBoardEntity = boardEntitiesAtPosition[0];
					}

					if(Input.GetMouseButtonDown(0)) { // on Clicked
						// Clicking the tile where the current move sequence last ended submits the
						// turn action.
						if(selectedBoardPosition == Game.instance.GetCurrentMoveLastSelectedPosition()) {
							Game.instance.SubmitTurnAction();
						} else {
							// A click on a candidate destination extends the sequence; any other
							// click is treated as selecting a piece.
							TurnActionMove validSequenceEntry = possibleSequenceEntries.Find( (TurnActionMove obj) => obj.endPosition == selectedBoardPosition);

							if(validSequenceEntry == null) {
								
								// Selecting resets any pending sequence and shows the piece in the
								// UI even when it belongs to the opponent; only an own piece the
								// game lets move gets candidate moves.
								if(selectedBoardEntity != null && selectedBoardPosition != Game.instance.GetCurrentMoveLastSelectedPosition()) {
									ResetCurrentTurnSequence();
									gameUIManager.OnSelectedBoardEntity(selectedBoardEntity);
									selectedBoardTileRender.SetSelectedState(BoardTileRender.SelectedState.Selected);

									if(selectedBoardEntity.owner == Player.me) {
										bool canMove = Game.instance.CanMoveBoardEntity(selectedBoardEntity);

										if(canMove) {
											movingEntity = selectedBoardEntity;

											selectedBoardTileRender.SetPathState(BoardTileRender.GetMyPathState());

											possibleSequenceEntries = movingEntity.GetPossibleActionMoves();
											for(int i = 0, _count = possibleSequenceEntries.Count; i < _count; i++) {
												TurnActionMove possibleMove = possibleSequenceEntries[i];
												// For an empty destination, works out which
												// directions a warp through an adjacent black hole
												// could continue in; these go to the tile's path
												// display.
												List<BoardPosition> blackHoleDirections = new List<BoardPosition>();
												BoardEntity boardEntity = Game.instance.board.GetBoardEntityByPosition(possibleMove.endPosition);
												if(boardEntity == null) {
													var blackHoles = Game.instance.board.GetSurroundingBlackHoles(possibleMove.endPosition);
													for(int j = blackHoles.Count - 1; j >= 0; j--) {
														var blackHole = blackHoles[j];
														// Directions come from the hole's offset. A hole in
														// the same column adds both horizontal directions, a
														// hole in the same row adds both vertical ones, and
														// a diagonal hole adds one direction per axis
														// pointing away from it. Example: end tile (2,2)
														// with a hole at (2,3) adds (1,0) and (-1,0); a hole
														// at (3,3) adds (-1,0) and (0,-1). Different holes
														// can add the same direction twice.
														if(blackHole.position.x == possibleMove.endPosition.x) {
															blackHoleDirections.Add(new BoardPosition(1, 0));
															blackHoleDirections.Add(new BoardPosition(-1, 0));
														} else if(blackHole.position.y != possibleMove.endPosition.y) {
															if(blackHole.position.x > possibleMove.endPosition.x) {
																blackHoleDirections.Add(new BoardPosition(-1, 0));
															} else if(blackHole.position.x < possibleMove.endPosition.x) {
																blackHoleDirections.Add(new BoardPosition(1, 0));
															}
														}
														if(blackHole.position.y == possibleMove.endPosition.y) {
															blackHoleDirections.Add(new BoardPosition(0, 1));
															blackHoleDirections.Add(new BoardPosition(0, -1));
														} else if(blackHole.position.x != possibleMove.endPosition.x) {
															if(blackHole.position.y > possibleMove.endPosition.y) {
																blackHoleDirections.Add(new BoardPosition(0, -1));
															} else if(blackHole.position.y < possibleMove.endPosition.y) {
																blackHoleDirections.Add(new BoardPosition(0, 1));
															}
														}
													}

													// Keeps a direction only when some move from the
													// destination, computed with the current turn
													// action, heads that way and lands neither on the
													// selected piece's tile nor on an existing candidate
													// tile. Walking j downward lets RemoveAt drop
													// entries without skipping any.
													for(int j = blackHoleDirections.Count - 1; j >= 0; j--) {
														var blackHoleDirection = blackHoleDirections[j];

														var blackHoleWarpPossibleActionMoves = movingEntity.GetPossibleActionMoves(false, Game.instance.currentTurnAction, possibleMove.endPosition, false);
														bool valid = false;
														// The search stops at the first accepted move; a
														// matching move that is rejected lets it go on to
														// the remaining moves.
														for(int k = blackHoleWarpPossibleActionMoves.Count - 1; k >= 0 && !valid; k--) {
															var blackHoleWarpMove = blackHoleWarpPossibleActionMoves[k];
															
															var diff = (blackHoleWarpMove.endPosition - possibleMove.endPosition).ToDirection();

															if(diff == blackHoleDirection) {
																valid = true;
																// check if the move is back to requested move
																if(blackHoleWarpMove.endPosition == selectedBoardEntity.position) {
																	valid = false;
																}

																for(int l = (possibleSequenceEntries.Count - 1); l >= 0 && valid; l--) {
																	if(possibleSequenceEntries[l].endPosition == blackHoleWarpMove.endPosition) {
																		valid = false;
																		break;
																	}
																}
															}
														}

														if(!valid) {
															blackHoleDirections.RemoveAt(j);
														}
													}
												}

												// Retreat moves stay in the candidate list and can
												// still be matched by a click, but their tiles are
												// not highlighted.
												if(!possibleMove.isRetreat) {
													GameRender.instance.GetBoardTileRenderByPosition(possibleMove.endPosition).SetPathState(BoardTileRender.PathState.Valid, blackHoleDirections);
												}
											}
										}
									}
								} else if(selectedBoardPosition != Game.instance.GetCurrentMoveLastSelectedPosition()) {
									// A click on a tile with no selectable piece, away from the
									// sequence end, cancels the sequence.
									ResetCurrentTurnSequence();
								}
							} else {
								// desired path has been selected

								// add to move in game
								AddSequenceEntry(validSequenceEntry);


								// After the chosen step, the next candidates are recomputed from
								// its end tile with no turn action passed, and each gets the same
								// warp-direction analysis as the first selection.
								possibleSequenceEntries = movingEntity.GetPossibleActionMoves(false, null, validSequenceEntry.endPosition, false);

								for(int i = 0, _count = possibleSequenceEntries.Count; i < _count; i++) {
									var blackHoleWarpMove = possibleSequenceEntries[i];

									List<BoardPosition> blackHoleDirections = new List<BoardPosition>();
									BoardEntity boardEntity = Game.instance.board.GetBoardEntityByPosition(blackHoleWarpMove.endPosition);
									if(boardEntity == null) {
										var blackHoles = Game.instance.board.GetSurroundingBlackHoles(blackHoleWarpMove.endPosition);
										for(int j = blackHoles.Count - 1; j >= 0; j--) {
											var blackHole = blackHoles[j];
											// A hole whose id matches the move's non-zero
											// blackHoleUId is skipped, as is any hole this piece
											// already used in the current sequence; with an id of
											// 0, only the used-hole rule applies.
											if(blackHoleWarpMove.blackHoleUId != 0 && blackHoleWarpMove.blackHoleUId == blackHole.GetUId()) {
												// white hole coming out
											} else {
												// black hole
												if(!Game.instance.HasCurrentTurnSequenceUsedBlackHole(movingEntity, blackHole)) {
													if(blackHole.position.x == blackHoleWarpMove.endPosition.x) {
														blackHoleDirections.Add(new BoardPosition(1, 0));
														blackHoleDirections.Add(new BoardPosition(-1, 0));
													} else if(blackHole.position.y != blackHoleWarpMove.endPosition.y) {
														if(blackHole.position.x > blackHoleWarpMove.endPosition.x) {
															blackHoleDirections.Add(new BoardPosition(-1, 0));
														} else if(blackHole.position.x < blackHoleWarpMove.endPosition.x) {
															blackHoleDirections.Add(new BoardPosition(1, 0));
														}
													}
													if(blackHole.position.y == blackHoleWarpMove.endPosition.y) {
														blackHoleDirections.Add(new BoardPosition(0, 1));
														blackHoleDirections.Add(new BoardPosition(0, -1));
													} else if(blackHole.position.x != blackHoleWarpMove.endPosition.x) {
														if(blackHole.position.y > blackHoleWarpMove.endPosition.y) {
															blackHoleDirections.Add(new BoardPosition(0, -1));
														} else if(blackHole.position.y < blackHoleWarpMove.endPosition.y) {
															blackHoleDirections.Add(new BoardPosition(0, 1));
														}
													}
												}
											}
										}

										// Unlike the first pass, the first move heading in the
										// direction decides: if it lands on the chosen step's end
										// tile or on an existing candidate tile, the loop breaks
										// and the direction is dropped.
										for(int j = blackHoleDirections.Count - 1; j >= 0; j--) {
											var blackHoleDirection = blackHoleDirections[j];

											var blackHoleWarpPossibleActionMoves2 = movingEntity.GetPossibleActionMoves(false, Game.instance.currentTurnAction, blackHoleWarpMove.endPosition, false);
											bool valid = false;
											for(int k = blackHoleWarpPossibleActionMoves2.Count - 1; k >= 0 && !valid; k--) {
												var blackHoleWarpMove2 = blackHoleWarpPossibleActionMoves2[k];
												var diff = (blackHoleWarpMove2.endPosition - blackHoleWarpMove.endPosition).ToDirection();

												Debug.Log("----diff:" + diff + ", dir:" + blackHoleDirection + ", move.endPosition:" + blackHoleWarpMove2.endPosition);

												if(diff == blackHoleDirection) {
													valid = true;
													// check if the move is back to requested move
													if(blackHoleWarpMove2.endPosition == validSequenceEntry.endPosition) {
														valid = false;
													}

													for(int l = (possibleSequenceEntries.Count - 1); l >= 0 && valid; l--) {
														if(possibleSequenceEntries[l].endPosition == blackHoleWarpMove2.endPosition) {
															valid = false;
														}
													}
													if(!valid) {
														break;
													}
												}
											}

											if(valid) {
												Debug.Log("------------dir:" + blackHoleDirection + ", validSequenceEntry.endPosition:" + validSequenceEntry.endPosition);
											}

											if(!valid) {
												blackHoleDirections.RemoveAt(j);
											}
										}
									}

									if(!blackHoleWarpMove.isRetreat) {
										GameRender.instance.GetBoardTileRenderByPosition(blackHoleWarpMove.endPosition).SetPathState(BoardTileRender.PathState.Valid, blackHoleDirections);
									}
								}
							}
						}
					} else {
						// on Mouse Enter Board Tile
						selectedBoardTileRender.SetHoverState(BoardTileRender.HoverState.Hover);
						// Without a press, the tile under the cursor is only hovered; the next
						// frame clears that hover before doing anything else.
						currentBoardTileRender = selectedBoardTileRender;
					}
				}
			}

			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Selects a piece without a click: it shows the piece in the UI, marks its tile selected and,
	/// for an own movable piece, highlights its non-retreat moves. Unlike the click path, it
	/// neither resets the pending sequence nor computes black-hole directions.
	/// </summary>
	public void AutoSelectBoardEntity(BoardEntity boardEntity) {
		gameUIManager.OnSelectedBoardEntity(boardEntity);
		var boardTileRender = GameRender.instance.GetBoardTileRenderByPosition(boardEntity.position);
		boardTileRender.SetSelectedState(BoardTileRender.SelectedState.Selected);
		if(boardEntity.owner == Player.me) {
			bool canMove = Game.instance.CanMoveBoardEntity(boardEntity);
			if(canMove) {
				movingEntity = boardEntity;
				boardTileRender.SetPathState(BoardTileRender.GetMyPathState());
				possibleSequenceEntries = movingEntity.GetPossibleActionMoves();
				for(int i = 0, _count = possibleSequenceEntries.Count; i < _count; i++) {
					TurnActionMove possibleMove = possibleSequenceEntries[i];
					if(!possibleMove.isRetreat) {
						GameRender.instance.GetBoardTileRenderByPosition(possibleMove.endPosition).SetPathState(BoardTileRender.PathState.Valid);
					}
				}
			}
		}
	}

	/// <summary>
	/// Placement-phase input, called from Update each frame. In each frame exactly one branch runs:
	/// press, release, ongoing drag, or plain hover. The mode decides whether board placement rules
	/// apply or a piece is just moved.
	/// </summary>
	private void ProcessBoardEntityInteraction(BoardEntityMovementMode mode) {
		if(Input.GetMouseButtonDown(0)) {
			BoardEntityRender boardEntityRender;
			if(GetBoardEntityAtScreenPosition(out boardEntityRender)) {
				if(placementSelectedBoardTileRender != null) {
					placementSelectedBoardTileRender.SetSelectedState(BoardTileRender.SelectedState.Unselected);
				}
				// In Placement mode, a piece with a preselected position cannot be grabbed.
				if(mode == BoardEntityMovementMode.Cheat || boardEntityRender.boardEntity.preselectedPosition == null) {
					draggingBoardEntityRender = boardEntityRender;
					Vector3 floorPosition;
					if(GetFloorPositionAtScreenPosition(out floorPosition)) {
						draggingBoardEntityRenderPositionDiff = (boardEntityRender.transform.position - floorPosition);
					}
					// A piece already on the board leaves its tile: the tile gets the placement
					// base state, the old position is kept for swaps, and in Placement mode the
					// board frees the tile.
					if(draggingBoardEntityRender.boardEntity.position != null) {
						currentBoardTileRender = GameRender.instance.GetBoardTileRenderByPosition(draggingBoardEntityRender.boardEntity.position);
						currentBoardTileRender.SetBaseState(BoardTileRender.GetMyBasePlacementState());
						placementDraggingBoardEntityPreviousPosition = draggingBoardEntityRender.boardEntity.position;
						if(mode == BoardEntityMovementMode.Placement) {
							Game.instance.board.RemoveEntityOnPlacementTile(Player.me, draggingBoardEntityRender.boardEntity);
						}
					} else {
						// A piece grabbed from off the board becomes the click-placement selection
						// when the cursor is over a tile.
						if(GetBoardTileAtScreenPosition(out currentBoardTileRender)) {
							gameUIManager.OnSelectedBoardEntity(draggingBoardEntityRender.boardEntity);
							selectedPlacementBoardEntityRender = draggingBoardEntityRender;
							currentBoardTileRender.SetBaseState(BoardTileRender.GetMyBaseState());
						}
					}
					if(mode == BoardEntityMovementMode.Placement) {
						Game.instance.board.UpdatePlacementBoardEntityQuantities(draggingBoardEntityRender.boardEntity);
					}
				}

			} else {
				// Pressing away from any piece places the click-selected piece on the hovered
				// tile; the flag tells the following release to advance to the next piece of that
				// type.
				if(selectedPlacementBoardEntityRender != null && currentBoardTileRender != null) {
					hasSuccessfullyClickPlaced = true;
					if(Game.instance.board.PlaceEntityOnSelectionPosition(Player.me, selectedPlacementBoardEntityRender.boardEntity, currentBoardTileRender.boardPosition)) {
						selectedPlacementBoardEntityRender.CustomUpdate();
						currentBoardTileRender.SetBaseState(BoardTileRender.BaseState.None);
					}
				}
			}
		} else if(Input.GetMouseButtonUp(0)) {
			if(draggingBoardEntityRender != null) {
				// A quick click on a piece in Placement mode marks the hovered tile selected only
				// when that tile has no board position; otherwise the previous tile selection is
				// just dropped.
				if(isValidClick && mode == BoardEntityMovementMode.Placement) {
					placementSelectedBoardTileRender = null;
					if(currentBoardTileRender != null && currentBoardTileRender.boardPosition == null) {
						placementSelectedBoardTileRender = currentBoardTileRender;
						placementSelectedBoardTileRender.SetHoverState(BoardTileRender.HoverState.None);
						placementSelectedBoardTileRender.SetSelectedState(BoardTileRender.SelectedState.Selected);
					}
				}

				// Dropping over a tile tries to place the piece; when the board refuses, the piece
				// is freed and sent back to its selection position. Cheat mode only moves the
				// piece onto a tile holding no entities.
				if(currentBoardTileRender != null) {
					// valid placement
					if(mode == BoardEntityMovementMode.Placement) {
						if(Game.instance.board.PlaceEntityOnSelectionPosition(Player.me, draggingBoardEntityRender.boardEntity, currentBoardTileRender.boardPosition)) {
							draggingBoardEntityRender.CustomUpdate();
							currentBoardTileRender.SetBaseState(BoardTileRender.BaseState.None);
						} else {
							Game.instance.board.RemoveEntityOnPlacementTile(Player.me, draggingBoardEntityRender.boardEntity);
							draggingBoardEntityRender.ResetToSelectionPosition();
							if(currentBoardTileRender.IsPreSelection()) {
							}
						}
					} else if(mode == BoardEntityMovementMode.Cheat && Game.instance.board.GetBoardEntitiesByPosition(currentBoardTileRender.boardPosition).Count == 0) {
						draggingBoardEntityRender.boardEntity.SetPosition(currentBoardTileRender.boardPosition);
						draggingBoardEntityRender.CustomUpdate();
					}
					currentBoardTileRender.SetHoverState(BoardTileRender.HoverState.None);
					currentBoardTileRender = null;
				} else {
					// invalid
					Game.instance.board.RemoveEntityOnPlacementTile(Player.me, draggingBoardEntityRender.boardEntity);
					draggingBoardEntityRender.ResetToSelectionPosition();
				}

				Game.instance.board.UpdatePlacementBoardEntityQuantities();
			} else {
				// Without a drag, the click-placement selection moves on to the first unplaced
				// piece of the same type when this press placed one and more remain; otherwise the
				// selection is cleared.
				bool resetSelection = true;
				if(selectedPlacementBoardEntityRender != null && hasSuccessfullyClickPlaced) {
					var unplacedEntities = Game.instance.board.GetUnplacedSelectionEntities(Player.me, selectedPlacementBoardEntityRender.boardEntity.type);
					if(unplacedEntities.Count > 0) {
						selectedPlacementBoardEntityRender = GameRender.instance.GetBoardEntityRenderByEntity(unplacedEntities[0]);
						resetSelection = false;
					}
				} 

				if(resetSelection) {
					gameUIManager.OnSelectedBoardEntity(null);
					selectedPlacementBoardEntityRender = null;
				}
			}
			// Drag and swap state is cleared on every release, so nothing carries into the next
			// press.
			hasSuccessfullyClickPlaced = false;
			draggingBoardEntityRender = null;
			currentBoardTileRender = null;
			placementDraggingBoardEntityPreviousPosition = null;
			displacedBoardEntityPreviousPosition = null;
			displacedBoardEntity = null;
		} else if(draggingBoardEntityRender != null) {
			Vector3 floorPosition = Vector3.zero;
			if(GetFloorPositionAtScreenPosition(out floorPosition)) {
				// The dragged piece lifts off the floor after a 0.4 s hold, rising 2 units per
				// second up to 1. Example: a 0.6 s hold gives (0.6 - 0.4) × 2 = 0.4; a hold of 0.9
				// s or longer gives the cap of 1.
				float extraDiff = Time.time - lastMouseDownTime - 0.4f;
				if(extraDiff < 0f) {
					extraDiff = 0f;
				}
				floorPosition.y += Mathf.Min(extraDiff * 2f, 1f);
				draggingBoardEntityRender.transform.position = floorPosition + draggingBoardEntityRenderPositionDiff;

				if(currentBoardTileRender != null && currentBoardTileRender.hoverState != BoardTileRender.HoverState.None) {
					currentBoardTileRender.SetHoverState(BoardTileRender.HoverState.None);
					currentBoardTileRender = null;
				}

				BoardTileRender boardTileRender;
				if(GetBoardTileAtScreenPosition(out boardTileRender)) {
					boardTileRender.SetHoverState(BoardTileRender.HoverState.Hover);
					BoardEntity boardEntityAtPosition = Game.instance.board.GetBoardEntityByPositionAndPlayer(boardTileRender.boardPosition, Player.me);


					// Leaving the tile of a swapped piece puts that piece back where it stood.
					// Clearing boardEntityAtPosition blocks a new swap in the same frame, so a
					// swap with the new tile waits until the next frame.
					if(boardTileRender.boardPosition != displacedBoardEntityPreviousPosition &&
						displacedBoardEntity != draggingBoardEntityRender.boardEntity && 
						displacedBoardEntity != null
						) {
						// undo focre swap
						if(displacedBoardEntity.position != null) {
							GameRender.instance.GetBoardTileRenderByPosition(displacedBoardEntity.position).SetBaseState(BoardTileRender.GetMyBasePlacementState());
						}
						displacedBoardEntity.SetPosition(displacedBoardEntityPreviousPosition);
						GameRender.instance.GetBoardEntityRenderByEntity(displacedBoardEntity).CustomUpdate();
						displacedBoardEntity = null;
						boardEntityAtPosition = null;
					}
					// Dragging over another own piece moves it into the dragged piece's old
					// position as a preview, and saves where it stood so the swap can be undone.
					if(boardEntityAtPosition != null && boardEntityAtPosition != draggingBoardEntityRender.boardEntity) {
						displacedBoardEntityPreviousPosition = boardEntityAtPosition.position.Clone();
						boardEntityAtPosition.SetPosition(placementDraggingBoardEntityPreviousPosition);

						if(placementDraggingBoardEntityPreviousPosition != null) {
							var previousBoardTileRender = GameRender.instance.GetBoardTileRenderByPosition(placementDraggingBoardEntityPreviousPosition);
							previousBoardTileRender.SetBaseState(BoardTileRender.BaseState.None);
						}
						boardTileRender.SetBaseState(BoardTileRender.BaseState.None);
						GameRender.instance.GetBoardEntityRenderByEntity(boardEntityAtPosition).CustomUpdate();

						displacedBoardEntity = boardEntityAtPosition;
					}
					currentBoardTileRender = boardTileRender;
				}
			} else {
				Debug.Log("nope");
			}
		} else {
			// Plain hover: a tile with no board position always shows hover, while a board tile
			// shows it only when the click-selected piece passes PlaceEntityOnSelectionPosition,
			// here called with a trailing false.
			if(currentBoardTileRender != null && currentBoardTileRender.hoverState != BoardTileRender.HoverState.None) {
				currentBoardTileRender.SetHoverState(BoardTileRender.HoverState.None);
				currentBoardTileRender = null;
			}

			BoardTileRender boardTileRender;
			if(GetBoardTileAtScreenPosition(out boardTileRender)) {
				currentBoardTileRender = boardTileRender;
				if(currentBoardTileRender.boardPosition == null) {
					currentBoardTileRender.SetHoverState(BoardTileRender.HoverState.Hover);
				} else if(selectedPlacementBoardEntityRender != null && Game.instance.board.PlaceEntityOnSelectionPosition(Player.me, selectedPlacementBoardEntityRender.boardEntity, currentBoardTileRender.boardPosition, false)) {
					currentBoardTileRender.SetHoverState(BoardTileRender.HoverState.Hover);
				}
			}
		}
	}
}
