/*
 * Picks the current chapter and the current tier inside it, then drives the named sub-tier groups
 * of that tier through showing and hiding stages. TierGrouper collects every component of one type
 * under a root, including inactive ones, sorts them by object name, selects one by name, by first
 * active or by first, and deactivates them all. SetUp must run first and StartTier before any
 * Show, End or state query, because the sub-tier dictionary only exists once StartTier has built
 * it. Each chapter load builds a fresh tier group from the chapter's object.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Pinball
{
    public class TierController : MonoBehaviour
    {
        // Tiers manage the "turning on" and "turning off" of certain collider types.
        private Dictionary<string, TierSubController> m_subTiers;
        private TierGrouper<ChapterControlComponent> m_chapterGroup;
        private TierGrouper<TierControlComponent> m_tierGroup;

        /// <summary>
        /// When a chapterName is given but no chapter has that name, the chapter number stays -1
        /// and the tiers are read from the root instead.
        /// </summary>
        public void SetUp(GameObject chapterRootGameObject, string chapterName)
        {
            m_chapterGroup = new TierGrouper<ChapterControlComponent>(chapterRootGameObject, chapterName, true);

            // This is also false when a named chapter was not found.
            if (ChapterNumber >= 0)        // note this will be false if there are no chapters
            {
                LoadChapter();
            }
            else
            {
                // With no chapter, tiers come from the whole root hierarchy, preferring the first
                // active one.
                m_tierGroup = new TierGrouper<TierControlComponent>(chapterRootGameObject, null, true);
            }
        }

        public void LoadChapter()
        {
            // findFirstActive is false, so the tier selected is always the first by sorted name,
            // and every tier object is left inactive until StartTier.
            m_tierGroup = new TierGrouper<TierControlComponent>(m_chapterGroup.CurrentGameObject, null, false);
        }

        public bool ReplayCurrentChapter()
        {
            // Replaying rebuilds the tier group for the same chapter, which resets it to its first
            // tier; returns false when there is no chapter.
            bool movedTo = ChapterNumber >= 0;

            if (movedTo)
            {
                LoadChapter();
            }

            return movedTo;
        }

        public bool MoveToNextChapter()
        {
            // MoveToNext deactivates the current chapter object even when it is the last one;
            // tiers are reloaded only when a move happened.
            bool movedTo = m_chapterGroup.MoveToNext(true);

            if (movedTo)
            {
                LoadChapter();
            }

            return movedTo;
        }

        public int ChaptersRemainingCount
        {
            get
            {
                // For example four chapters with the second selected leaves 4 - 1 - 1 = 2.
                return m_chapterGroup.RemainingCount;
            }
        }

        public ChapterControlComponent CurrentChapter
        {
            get
            {
                return m_chapterGroup.Current;
            }
        }

        public int ChapterNumber
        {
            get
            {
                // The number is the chapter's own m_chapterID, not its position in the sorted
                // list.
                return (m_chapterGroup.Current != null) ? m_chapterGroup.Current.m_chapterID : -1;
            }
        }

        public int TierNumber
        {
            get
            {
                // Unlike ChapterNumber, this is the index in the name-sorted tier list.
                return m_tierGroup.Number;
            }
        }

        public TierControlComponent CurrentTier
        {
            get
            {
                return m_tierGroup.Current;
            }
        }

        public bool MoveToNextTier()
        {
            // Sub-tiers are made inactive before the tier object is switched off.
            SetSubTiersActive(false, null);
            return m_tierGroup.MoveToNext(true);
        }

        public bool ReplayPreviousTier()
        {
            SetSubTiersActive(false, null);
            // Always reports true; at the first tier MoveToLast moves nothing and the same tier
            // stays selected.
            m_tierGroup.MoveToLast();

            return true;
        }

        public void StartTier()
        {
            // A new dictionary on each call, so sub-tiers of the previous tier are dropped;
            // children that do not exist are skipped.
            m_subTiers = new Dictionary<string, TierSubController>();
  
            AddSubTierWithName("flags");
            AddSubTierWithName("static_objects");
            AddSubTierWithName("static_objects_edge");
            AddSubTierWithName("staged_objects");
            AddSubTierWithName("tier_end_objects");

            // All sub-tiers go inactive, then the chapter and tier objects are switched on, then
            // all start activating, and tier_end_objects is made inactive again so it stays off
            // until EndTierStage1.
            SetSubTiersActive(false, null);

            // There is no chapter object when the tiers were loaded straight from the root.
            if ( m_chapterGroup.CurrentGameObject)
                m_chapterGroup.CurrentGameObject.SetActive(true);

            m_tierGroup.CurrentGameObject.SetActive(true);

            SetSubTiersActive(true, null);
            SetSubTiersActive(false, "tier_end_objects");
        }

        public void ShowFlags()
        {
            StartShowing("flags", 1f, 0f);
        }

        public void ShowStagedObjects()
        {

        }
        
        public void ShowStaticObjects()
        {
            StartShowing("static_objects", 1f, 0f);
            StartShowing("static_objects_edge", 1f, 0f);
            // Staged objects pass the tier's m_percentageOfStaged instead of 1 and a delay of 2,
            // where the other groups pass 0.
            StartShowing("staged_objects", CurrentTier.m_percentageOfStaged, 2f);
        }

        public void EndTierStage1()
        {
            // Stage 1 hides staged and static objects but keeps flags and edges, and brings in the
            // end objects.
            StartHidingWithDelay("staged_objects", 0.0f, 0f);
            StartHidingWithDelay("static_objects", 0.0f, 0f);

            // Show the final stage
            SetSubTiersActive(true, "tier_end_objects");
            StartShowing("tier_end_objects", 1f, 0.5f);
        }

        public void EndTierStage2(bool withDelay)
        {
            // withDelay sets the child delay to 1 instead of 0.
            StartHidingWithDelay("flags", 0f, withDelay ? 1.0f : 0.0f);
        }
        
        public void EndTierStage3()
        {
            // After stages 1 to 3 every one of the five sub-tiers has been told to hide.
            StartHidingWithDelay("static_objects_edge", 0f, 0f);
            StartHidingWithDelay("tier_end_objects", 0f, 0f);
        }

        public void EndAll()
        {
            // Hides all five sub-tiers at once with no delays.
            StartHidingWithDelay("staged_objects", 0.0f, 0f);
            StartHidingWithDelay("static_objects", 0.0f, 0f);
            StartHidingWithDelay("flags", 0.0f, 0f);
            StartHidingWithDelay("static_objects_edge", 0.0f, 0f);
            StartHidingWithDelay("tier_end_objects", 0f, 0f);
        }

        public List<PinballGameObject> GetTierHeaders()
        {
            List<PinballGameObject> gameObjects = new List<PinballGameObject>();

            // Only direct children are scanned; a child without PinballGameObject still adds a
            // null entry.
            foreach (Transform child in m_tierGroup.CurrentGameObject.transform)
            {
                PinballGameObject pinballGameObject = child.GetComponent<PinballGameObject>();
                gameObjects.Add(pinballGameObject);
            }

            return gameObjects;
        }

        public bool IsActivating
        {
            get
            {
                // False when there are no sub-tiers.
                foreach (TierSubController controller in m_subTiers.Values)
                {
                    if (controller.IsActivating)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsTransitioning
        {
            get
            {
                foreach (TierSubController tierSub in m_subTiers.Values)
                {
                    if (tierSub.IsTransitioning)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private void AddSubTierWithName(string subTierName)
        {
            // The dictionary key is the requested name, not looked up again later.
            GameObject subTierObject = Utility.GameHelpers.GetChildGameObjectWithName(m_tierGroup.CurrentGameObject, subTierName);

            if (subTierObject != null)
            {
                TierSubController subTier = subTierObject.GetComponent<TierSubController>();

                // A controller added here is initialised, while one reused from an earlier tier is
                // reset; either way it starts hidden.
                if (subTier == null)
                {
                    subTier = subTierObject.AddComponent(typeof(TierSubController)) as TierSubController;
                    subTier.Init();
                }
                else
                {
                    subTier.Reset();
                }

                subTier.Hide();
                m_subTiers.Add(subTierName, subTier);
            }
        }

        private void SetSubTiersActive(bool isActive, string subTierName)
        {
            int numberActivated = 0;
            foreach (TierSubController controller in m_subTiers.Values)
            {
                // A null name selects every sub-tier; otherwise the controller's object name must
                // equal it.
                if (subTierName == null || controller.name.Equals(subTierName))
                {
                    if (!isActive)
                    {
                        controller.MakeInactive();
                    }
                    else
                    {
                        // The running total is passed into each call and grows by what the call
                        // returns, so if the first controller returns 3 the next receives 3.
                        numberActivated += controller.StartActivating(numberActivated);
                    }
                }
            }
        }

        private void StartShowing(string subTierName, float percentage, float delay)
        {
            if (m_subTiers.ContainsKey(subTierName))
            {
                TierSubController controller = m_subTiers[subTierName];
                controller.StartShowing(percentage, delay);
            }
        }

        private void StartHidingWithDelay(string subTierName, float subTierDelay, float childDelay)
        {
            // Unknown sub-tier names are ignored, and so are the StartShowing calls above.
            if (m_subTiers.ContainsKey(subTierName))
            {
                TierSubController controller = m_subTiers[subTierName];
                controller.StartHiding(subTierDelay, childDelay);
            }
        }
    }

    // The tier system supports a simple, one-dimensional chapter->tier structure.

    public class TierGrouper<T> where T : MonoBehaviour
    {
        private List<T> m_components;

        public TierGrouper(GameObject gameObjectRoot, string componentName, bool findFirstActive)
        {
            m_components = new List<T>();

            // The true argument includes components on inactive objects.
            T[] sceneComponents = gameObjectRoot.GetComponentsInChildren<T>(true);

            if (sceneComponents != null)
            {
                // sort gameObjectComponents by name
                System.Array.Sort(sceneComponents, (x, y) => x.name.CompareTo(y.name));

                foreach (T component in sceneComponents)
                {
                    m_components.Add(component);
                }
            }

            LoadNameOrFirst(componentName, findFirstActive);

            // Even the selected component's object is switched off, so callers must activate it
            // themselves.
            DeactivateAll();
        }

        public int Number { get; private set; }

        public T Current
        {
            get
            {
                // Number is -1 when nothing was selected, so Current is null.
                if (m_components != null && Number >= 0 )
                {
                    return m_components[Number];
                }

                return null;
            }
        }

        public GameObject CurrentGameObject
        {
            get
            {
                return (Current != null) ? Current.gameObject : null;
            }
        }

        public int RemainingCount
        {
            get
            {
                return m_components.Count - Number - 1;
            }
        }

        public bool MoveToNext(bool moveForward)
        {
            bool movedTo = true;

            // The current object is switched off before the move and stays off even when the move
            // fails; with moveForward false this returns true and Number is unchanged.
            CurrentGameObject.SetActive(false);
            
            if (moveForward)
            {
                if (RemainingCount > 0)
                {
                    Number++;
                }
                else
                {
                    movedTo = false;        // going off the end
                }
            }

            return movedTo;
        }

        public bool MoveToLast()
        {
            bool movedTo = true;
            CurrentGameObject.SetActive(false);

            // Stepping back stops at index 0, where false is returned and the selection stays.
            if (Number > 0)
            {
                Number--;
            }
            else
            {
                movedTo = false;
            }

            return movedTo;
        }

        private void LoadNameOrFirst(string name, bool findFirstActive)
        {
            T component = null;
            
            Number = -1;    // not found

            if (m_components.Count > 0 )
            {
                if (name != null)
                {
                    // A name that matches nothing leaves Number at -1; there is no fallback to the
                    // first entry.
                    component = m_components.Find(r => r.name == name);
                }
                else
                {
                    // defaults to the first active, or if nothing is active, then
                    // it ends up selecting the first in the list 
                    if (findFirstActive)
                    {
                        // For example A inactive, B active and C inactive selects B with Number 1;
                        // with none active A is taken with Number 0.
                        component = m_components.Find(r => r.gameObject.activeSelf);
                    }

                    if (component == null)
                    {
                        component = m_components[0];
                    }
                }

                if (component != null)
                {
                    Number = m_components.IndexOf(component);
                }
            }   // else it will end up being Number -1
        }


        private void DeactivateAll()
        {
            foreach (T component in m_components)
            {
                component.gameObject.SetActive(false);
            }
        }
    }
}
