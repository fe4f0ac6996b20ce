/*
 * Implemented by tabs that hand back their ConfigTarget through GetConfigTarget.
 */
namespace NntpApp.nntp.config {
	public interface IConfigTargetTab {
		ConfigTarget GetConfigTarget();
	}
}
