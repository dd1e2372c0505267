namespace Pinball
{
    /// <summary>
    /// A loot-box piece of the table. ChapterControlComponent counts them per chapter to size the
    /// chapter's loot; each box takes the next index when its tier starts, and a duck tripping it
    /// picks up the chapter's loot at that index (what it drops stays in the box), shown on the HUD.
    /// </summary>
    public class Looter : PinballComponent
    {
        private int m_index;

        public override void OnReset()
        {
            m_index = MonoSingleton<GameController>.Instance.ChapterController.AssignLootBoxIndex();
        }

        public override void OnTrip()
        {
            ChapterControlComponent chapter = MonoSingleton<GameController>.Instance.ChapterController;
            LootDefine loot = Singleton<EntityDefine>.Instance.GetLootByID(chapter.GetLootForLootBoxWithIndex(m_index));
            if (PinballGameObjectInstance.DuckRef != null && loot != null)
            {
                LootDefine dropped = PinballGameObjectInstance.DuckRef.Inventory.PickUpLoot(loot);
                chapter.SetLootForLootBoxWithIndex(m_index, dropped != null ? dropped.m_ID : LootDefine.LootID.EEmpty);
                MonoSingleton<UIHudController>.Instance.ShowLoot(loot, dropped);
            }
        }
    }
}
