/*
 * Requires implementers to expose a readable and writable long album identifier.
 */
namespace Valtelor.Services.Responses.Mission
{
  public interface IAlbumId
  {
    long albumId { get; set; }
  }
}
