/*
 * Tracks spawn progress for one chapter: how many sections and free pieces are wanted and how many
 * have been spawned. The counters move only through the two AddOne methods. Later chapters are
 * longer because the constructor adds 18 sections per chapter number, so chapter 2 with
 * sectionsToSpawn 10 targets 46.
 */
using Dallevex.SpawnSystem;

namespace HammerQuest {
	public class Chapter {

		public int ChapterNumber { get; private set; }
        public int SectionsSpawned { get; private set; }
        public int SectionsToSpawn { get; private set; }
        public int FreeSpawned { get; private set; }
        public int FreeToSpawn { get; private set; }
        public ChapterState ChapterState { get; set; }

        public Chapter(int chapterNumber, int sectionsToSpawn, int freeToSpawn) {
            ChapterNumber = chapterNumber;
            SectionsToSpawn = sectionsToSpawn + 18 * chapterNumber;
            SectionsSpawned = 0;
            FreeToSpawn = freeToSpawn;
            FreeSpawned = 0;
            ChapterState = ChapterState.Normal;
        }

        public void AddOneToSectionsSpawned() {
            this.SectionsSpawned++;
        }

        public void AddOneToFreesSpawned() {
            this.FreeSpawned++;
        }
	}
}
