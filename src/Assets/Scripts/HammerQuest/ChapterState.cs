/*
 * Two chapter states: Normal, the zero default, and Free.
 */
namespace HammerQuest {
	public enum ChapterState {
		Normal, Free
	}
}
