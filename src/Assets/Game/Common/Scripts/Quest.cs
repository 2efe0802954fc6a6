/*
 * Holds quests as lists of tasks, each with a type and total and completed counts. GetRandomQuest
 * builds a Quest around a new, empty task list.
 */
using System.Collections.Generic;

namespace Quest
{
    public static class QuestProvider
    {
        public static Quest GetRandomQuest(int level)
        {
            var tasks = new List<QuestTask>();
            return new Quest(tasks);
        }
    }

    public class Quest
    {
        /// <summary>
        /// Stores the caller's list itself, not a copy.
        /// </summary>
        public List<QuestTask> Tasks;

        public Quest(List<QuestTask> tasks)
        {
            Tasks = tasks;
        }
    }

    public class QuestTask
    {
        public QuestType Type { get; set; }
        public int Total { get; set; }
        public int Completed { get; set; }

        public QuestTask()
        {
            
        }
    }
}
