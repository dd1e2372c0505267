namespace Pinball
{
    /// <summary>
    /// Marks a loot-box piece of the table. ChapterControlComponent counts them per chapter to
    /// size the chapter's loot.
    /// </summary>
    public class Looter : PinballComponent
    {
    }
}
