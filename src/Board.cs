using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tiles and every piece, black holes included. Lookups see only placed, living pieces and
/// pass over a piece while its aiIsBeingIgnored is set.
/// </summary>
public class Board {

	public int width;
	public int length;
	public BoardTile[,] tiles;
	public List<BoardEntity> entities = new List<BoardEntity>();

	public Board(GameSettings settings, List<Player> players) {
		width = settings.boardWidth;
		length = settings.boardLength;
		tiles = new BoardTile[width, length];
		for (int x = 0; x < width; x++) {
			for (int y = 0; y < length; y++) {
				tiles[x, y] = new BoardTile(x, y);
			}
		}
		AddEntities(settings.p1StartingEntities, players[0]);
		AddEntities(settings.p2StartingEntities, players[1]);
		for (int i = 0; i < settings.blackHoles.Count; i++) {
			BoardEntity hole = new BoardEntity(BoardEntity.Type.BLACK_HOLE, null, i);
			hole.state = BoardEntity.State.REVEALED;
			hole.SetPosition(settings.blackHoles[i].Clone());
			entities.Add(hole);
		}
	}

	void AddEntities(List<BoardEntity.Type> types, Player owner) {
		for (int i = 0; i < types.Count; i++) {
			entities.Add(new BoardEntity(types[i], owner, i));
		}
	}

	public bool IsOnBoard(BoardPosition pos) {
		return pos.x >= 0 && pos.x < width && pos.y >= 0 && pos.y < length;
	}

	public List<BoardEntity> GetBoardEntitiesByPosition(BoardPosition pos) {
		return entities.FindAll(ent => pos != null && ent.position == pos && ent.IsAlive() && !ent.aiIsBeingIgnored);
	}

	public BoardEntity GetBoardEntityByPosition(BoardPosition pos, BoardEntity ignore = null) {
		return GetBoardEntitiesByPosition(pos).Find(ent => ent != ignore);
	}

	public List<BoardEntity> GetBoardEntitiesByPositionAndPlayer(BoardPosition pos, Player player) {
		return GetBoardEntitiesByPosition(pos).FindAll(ent => ent.owner == player);
	}

	public BoardEntity GetBoardEntityByPositionAndPlayer(BoardPosition pos, Player player) {
		return GetBoardEntitiesByPosition(pos).Find(ent => ent.owner == player);
	}

	// The player's living pieces, placed or not.
	public List<BoardEntity> GetBoardEntitiesByPlayer(Player player) {
		return entities.FindAll(ent => ent.owner == player && ent.IsAlive());
	}

	public BoardEntity GetEntityById(int playerId, int id) {
		return entities.Find(ent => ent.owner != null && ent.owner.id == playerId && ent.id == id);
	}

	public List<BoardEntity> GetSurroundingBlackHoles(BoardPosition pos) {
		return entities.FindAll(ent => ent.type == BoardEntity.Type.BLACK_HOLE && BoardPosition.Distance(ent.position, pos) == 1);
	}

	/// <summary>
	/// Exits of a warp from a tile beside a hole: sharing its column gives (±1,0), sharing its row
	/// (0,±1), a diagonal hole the horizontal and the vertical direction away from it.
	/// </summary>
	public static List<BoardPosition> GetWarpDirections(BoardPosition hole, BoardPosition pos) {
		List<BoardPosition> ret = new List<BoardPosition>();
		if (hole.x == pos.x) {
			ret.Add(new BoardPosition(1, 0));
			ret.Add(new BoardPosition(-1, 0));
		} else if (hole.y == pos.y) {
			ret.Add(new BoardPosition(0, 1));
			ret.Add(new BoardPosition(0, -1));
		} else {
			ret.Add(new BoardPosition((pos.x > hole.x) ? 1 : -1, 0));
			ret.Add(new BoardPosition(0, (pos.y > hole.y) ? 1 : -1));
		}
		return ret;
	}

	// Player 1 sets up on rows 0..1, player 0 on the last two rows.
	public bool IsSelectionPosition(Player player, BoardPosition pos) {
		return pos != null && pos.x >= 0 && pos.x < width && ((player.id == 1) ? pos.y <= 1 && pos.y >= 0 : pos.y >= length - 2 && pos.y < length);
	}

	// The player's setup tiles not taken by one of its pieces.
	public List<BoardPosition> GetSelectionPositions(Player player) {
		List<BoardPosition> ret = new List<BoardPosition>();
		for (int x = 0; x < width; x++) {
			for (int y = 0; y < length; y++) {
				BoardPosition pos = tiles[x, y].position.Clone();
				if (IsSelectionPosition(player, pos) && GetBoardEntityByPositionAndPlayer(pos, player) == null) {
					ret.Add(pos);
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Places a piece on one of its player's free setup tiles; with apply false it only asks. The
	/// last of Player.me's pieces placed starts the game.
	/// </summary>
	public bool PlaceEntityOnSelectionPosition(Player player, BoardEntity entity, BoardPosition pos, bool apply = true) {
		if (!IsSelectionPosition(player, pos) || GetBoardEntitiesByPositionAndPlayer(pos, player).Exists(ent => ent != entity)) {
			return false;
		}
		if (apply) {
			entity.SetPosition(pos.Clone());
			if (player == Player.me) {
				UpdatePlacementBoardEntityQuantities();
				if (GetUnplacedSelectionEntities(player).Count == 0) {
					Game.instance.StartGame();
				}
			}
		}
		return true;
	}

	public void RemoveEntityOnPlacementTile(Player player, BoardEntity entity) {
		entity.SetPosition(null);
	}

	public List<BoardEntity> GetUnplacedSelectionEntities(Player player) {
		return entities.FindAll(ent => ent.owner == player && ent.position == null);
	}

	public List<BoardEntity> GetUnplacedSelectionEntities(Player player, BoardEntity.Type type) {
		return GetUnplacedSelectionEntities(player).FindAll(ent => ent.type == type);
	}

	public void RandomlyPlaceBoardEntities(Player player) {
		foreach (BoardEntity ent in GetUnplacedSelectionEntities(player)) {
			List<BoardPosition> free = GetSelectionPositions(player);
			ent.SetPosition(free[Random.Range(0, free.Count)]);
		}
	}

	/// <summary>
	/// Shows "xN" on the first unplaced piece of each of Player.me's types, leaving out the one
	/// being dragged.
	/// </summary>
	public void UpdatePlacementBoardEntityQuantities(BoardEntity dragged = null) {
		foreach (BoardEntity ent in entities) {
			if (ent.owner == Player.me) {
				List<BoardEntity> stack = GetUnplacedSelectionEntities(Player.me, ent.type);
				stack.Remove(dragged);
				BoardEntityRender render = GameRender.instance.GetBoardEntityRenderByEntity(ent);
				bool isTop = stack.Count > 0 && stack[0] == ent;
				render.ToggleQuantity(isTop);
				if (isTop) {
					render.UpdateQuantity(stack.Count);
				}
			}
		}
	}
}
