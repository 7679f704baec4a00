/*
 * Read-only view of a scene load request: its scenes, labels, progress, completion and error
 * details.
 */
namespace Project {
	public interface ILoadRequest {
		string[] Scenes { get; }
		string Title { get; }
		string Name { get; }
		float Progress { get; }
		bool IsDone { get; }
		bool HasError { get; }
		string ErrorText { get; }
	}
}
