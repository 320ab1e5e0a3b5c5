/*
 * Requires implementers to expose a readable and writable long noteable identifier.
 */
namespace Valtelor.Services.Responses.Mission
{
  public interface INoteableId
  {
    long noteableId { get; set; }
  }
}
