/*
 * Names the PUBLIC visibility as the PUBLISHED save mode.
 */
namespace Valtelor.Services.Enumerations
{
	public static class GameLevelSaveModeEnum
	{
		public const PermissionsVisibility PUBLISHED = PermissionsVisibility.PUBLIC;
	}
}
