/*
 * Enumerations of sort keys and of ticket action and object kinds. No member sets an explicit
 * value, so each takes its zero-based position in declaration order.
 */
namespace Valtelor
{
  /// <summary>
  /// Inserting or reordering members shifts the numeric value of every later member.
  /// </summary>
  public enum SortFields
  {
    LEVEL_NAME,
	LEVEL_DESCRIPTION,
	LEVEL_LIKES,
	LEVEL_DISLIKES,
	LEVEL_NOTES,
	LEVEL_PLAYS,
	LEVEL_DOWNLOADS,
	LEVEL_QUITS,
	LEVEL_COMPLETES,
	LEVEL_CREATED,
	LEVEL_UPDATED,
	GAME_OWNER_DISPLAY,
	GAME_TITLE,
	GAME_DESCRIPTION,
	GAME_LIKES,
	GAME_DISLIKES,
	DISPLAY,
	FRIENDS,
	TRUSTED,
	BLOCKED,
	FOLLOWING,
	PENDING,
	ACCOUNT_DISPLAY,
	ACCOUT_USERNAME
  }
  
  public enum TicketActionType
  {
    COMPLETED,
    REDEEMED,
    USERS_PLAYED,
    PURCHASED,
  }
  
  public enum TicketObjectType
  {
    GAME_OBJECT,
	GAME_LEVEL,
	PACK,
	GAME,
	CHALLENGE,
	MISSION,
	PROFILE,
	APPLICATION,
	TICKETS,
  }
}
