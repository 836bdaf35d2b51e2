// Stand-in for the phone platform: Microsoft.Phone.Tasks.TaskResult.
namespace Microsoft.Phone.Tasks
{
	public enum TaskResult
	{
		None,
		OK,
		Cancel,
	}
}
