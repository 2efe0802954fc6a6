/*
 * Declares QuestType, an enum with no named values, only its zero default.
 */
namespace Quest
{
    public enum QuestType
    {
    }
}
