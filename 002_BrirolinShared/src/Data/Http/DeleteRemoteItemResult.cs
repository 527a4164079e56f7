/*
 * Reply to a remote-item delete: Status marks success and Code is compared with ResultCode values.
 */
namespace Brirolin.Shared.Data.Http
{
	public class DeleteRemoteItemResult
	{
		public bool Status { get; set; }
		public int Code { get; set; }
		public string Message { get; set; }
	}
}
