/*
 * Raises and sinks a set of PinballGameObjects under this transform. Init measures the top of the
 * rendered bounds. Reset then gives each object an up position (where it is now) and a down
 * position below it. The objects are then collected as SubTierChild entries, which read those
 * positions. StartShowing and StartHiding set per-object timers that FixedUpdate advances with
 * eased movement, and StartActivating makes Update call OnActivate on one child per frame after a
 * delay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility;

namespace Pinball
{
    public class TierSubController : MonoBehaviour
    {
        private const float k_hideDepth = 1.75f;

        public bool IsTransitioning { get; private set; }

        /// <summary>
        /// Index of the next child to activate, or -1 when no activation is running; IsActivating
        /// is derived from it.
        /// </summary>
        private int m_activateIndex = -1;

        private List<SubTierChild> m_children = new List<SubTierChild>();

        private int m_activationDelayFrameCounter;

        private float m_top;

        public void Init()
        {
            var renderBoundsWithChildren = GameHelpers.GetRenderBoundsWithChildren(transform);
            m_top = renderBoundsWithChildren.max.y;

            // Reset must run before the child list is built, because each SubTierChild computes
            // its transition time from the up and down positions that Reset sets.
            Reset();

            m_children = new List<SubTierChild>();
            AddPBGOsToChildList(this.transform);

            IsTransitioning = false;
        }

        public void Reset()
        {
            // Includes inactive objects. Up positions are taken from wherever OnResetPosition
            // leaves each object, and OnReset runs only after every position is set.
            var pbgos = GetComponentsInChildren<PinballGameObject>(true);
            foreach (var pbgo in pbgos)
            {
                pbgo.OnResetPosition();
            }
            SetPBGOUpDownPositions(pbgos, m_top + k_hideDepth);
            foreach (var pbgo in pbgos)
            {
                pbgo.OnReset();
            }
        }

        public void Hide()
        {
            foreach (var child in m_children)
            {
                child.Hide();
            }
        }

        private void SetPBGOUpDownPositions(PinballGameObject[] pbgos, float height)
        {
            foreach (var pbgo in pbgos)
            {
                pbgo.UpPosition = pbgo.transform.localPosition;
                // Every object drops by the same amount, m_top + k_hideDepth. With m_top 2.0 the
                // drop is 3.75, so an object at local y 0.5 gets a down y of -3.25.
                pbgo.DownPosition = new Vector3(pbgo.UpPosition.x, pbgo.UpPosition.y - height, pbgo.UpPosition.z);
                pbgo.IsChildOfTier = true;
            }
        }

        void AddPBGOsToChildList(Transform parent)
        {
            PinballGameObject pbgo = parent.GetComponent<PinballGameObject>();
            // Recursion stops at the first PinballGameObject on each branch, so objects nested
            // under another one are not separate children. This transform counts if it carries one
            // itself.
            if (pbgo != null)
            {
                SubTierChild child = new SubTierChild(pbgo);
                m_children.Add(child);
            }
            else
            {
                foreach (Transform childParent in parent)
                {
                    AddPBGOsToChildList(childParent);
                }
            }
        }

        public void StartShowing(float percentage, float delay)
        {
            if (percentage > 0f)
            {
                // Rounds half up: 0.5 of 5 children gives floor(3.0) = 3 shown. A percentage of 1
                // or more shows every child; 0 or less does nothing, not even hiding.
                int numShow = (int)Mathf.Floor(percentage * m_children.Count + 0.5f);

                // The first numShow children of the shuffled order are the ones shown. The rest
                // are hidden at once through Hide, without moving.
                List<SubTierChild> shuffledList = m_children.ShuffleFast();
                foreach (var child in shuffledList)
                {
                    if (numShow-- > 0)
                    {
                        // Chosen children that are already visible stay as they are. A hidden
                        // child that reports IsUp gets a timed transition; otherwise it is marked
                        // visible straight away.
                        if (child.PBGOIsHidden())
                        {
                            if (child.PBGOIsUp())
                            {
                                child.StartTransitionWithDelay(delay);
                                IsTransitioning = true;
                            }
                            else
                            {
                                child.m_pbgo.IsHidden = false;
                            }
                        }
                    }
                    else
                    {
                        child.Hide();
                    }
                }

                NoneTriggerEffectPlayer[] effectPlayers = GetComponentsInChildren<NoneTriggerEffectPlayer>();
                foreach (var ep in effectPlayers)
                {
                    ep.PlayVfx("OnFloating");
                }
            }
        }

        public void StartHiding(float subTierDelay, float childDelay)
        {
            if (gameObject.activeInHierarchy)
            {
                float delay = subTierDelay;
                // Sorting by world z reorders m_children itself, so later activation also follows
                // this order.
                m_children.Sort((c1, c2) => { return c1.m_pbgo.transform.position.z.CompareTo(c2.m_pbgo.transform.position.z); });
                foreach (var child in m_children)
                {
                    if (child.m_pbgo.IsHidden == false && child.PBGOIsUp())
                    {
                        child.StartTransitionWithDelay(delay);
                        IsTransitioning = true;
                        // Each started child waits childDelay longer than the previous one. With
                        // subTierDelay 0.2 and childDelay 0.1, the first three eligible children
                        // start after 0.2, 0.3 and 0.4; skipped children add no step.
                        delay += childDelay;
                    }
                }

                NoneTriggerEffectPlayer[] effectPlayers = GetComponentsInChildren<NoneTriggerEffectPlayer>();
                foreach (var ep in effectPlayers)
                {
                    ep.PlayVfx("OnSinking");
                }
            }
        }

        void Update()
        {
            if (IsActivating)
            {
                if (m_activationDelayFrameCounter == 0)
                {
                    UpdateActivation();
                }
                else
                {
                    m_activationDelayFrameCounter--;
                }
            }
        }

        void FixedUpdate()
        {
            bool isTransitioning = false;
            if (IsTransitioning)
            {
                foreach (var child in m_children)
                {
                    if (child.IsTransitioning)
                    {
                        child.UpdateTransition();
                        isTransitioning = true;
                    }
                }
            }
            IsTransitioning = isTransitioning;
        }

        /// <summary>
        /// Example: StartActivating(2) with three children counts down on two frames, then
        /// activates children 0, 1 and 2 on the next three. With no children, IsActivating stays
        /// false and 0 is returned.
        /// </summary>
        public int StartActivating(int delayFrameCount)
        {
            IsActivating = true;
            m_activationDelayFrameCounter = delayFrameCount;
            return m_children.Count;
        }

        public void MakeInactive()
        {
            IsActivating = false;
            foreach (var child in m_children)
            {
                child.m_pbgo.gameObject.SetActive(false);
            }
        }

        public bool IsActivating
        {
            get { return m_activateIndex >= 0; }
            set { m_activateIndex = value && m_children.Count > 0 ? 0 : -1; }
        }

        void UpdateActivation()
        {
            m_children[m_activateIndex].m_pbgo.OnActivate();

            m_activateIndex++;
            if (m_activateIndex == m_children.Count)
            {
                IsActivating = false;
            }
        }

        private class SubTierChild
        {
            public PinballGameObject m_pbgo;
            private float m_transitionTime = 0f;
            private float m_transitionSpeed = 1f;

            public SubTierChild(PinballGameObject pbgo)
            {
                m_pbgo = pbgo;
                // With a speed of 1 the time equals the drop distance, clamped to 3 seconds, so a
                // drop of 3.75 takes 3 seconds.
                m_transitionTime = (pbgo.UpPosition.y - pbgo.DownPosition.y) / m_transitionSpeed;
                m_transitionTime = Mathf.Clamp(m_transitionTime, 0.0f, 3f);
            }

            public void Hide()
            {
                m_pbgo.IsHidden = true;
                StopTransition();
            }

            public void UpdateTransition()
            {
                m_pbgo.TransitionTimer -= Time.fixedDeltaTime;

                float normTimer;
                if (m_transitionTime > 0f)
                {
                    // The timer starts at transition time plus delay. During the delay the ratio
                    // exceeds 1 and is clamped, so normTimer stays 0. Once the timer is at or
                    // below zero the clamp gives exactly 0, which makes normTimer exactly 1 for
                    // the test below.
                    normTimer = 1f - Mathf.Clamp((m_pbgo.TransitionTimer / m_transitionTime), 0f, 1f);
                }
                else
                {
                    normTimer = 1f;
                }

                Vector3 start;
                Vector3 end;
                // A hidden object rises from DownPosition to UpPosition; a visible one sinks the
                // other way.
                if (m_pbgo.IsHidden)
                {
                    start = m_pbgo.DownPosition;
                    end = m_pbgo.UpPosition;
                }
                else
                {
                    start = m_pbgo.UpPosition;
                    end = m_pbgo.DownPosition;
                }

                var pos = Vector3.Lerp(start, end, GameHelpers.EaseInOut(normTimer));
                // While sinking, a position is written only if it is lower than the current one.
                // This keeps a sinking object from being pulled back to its up position during its
                // delay.
                if (m_pbgo.IsHidden || pos.y < m_pbgo.transform.localPosition.y)
                {
                    m_pbgo.transform.localPosition = pos;
                }

                // Reaching the end flips IsHidden and stops the transition. A transition time of 0
                // does this on the first step.
                if (normTimer == 1f)
                {
                    m_pbgo.IsHidden = !m_pbgo.IsHidden;
                    StopTransition();
                }
            }

            public void StartTransitionWithDelay(float delay)
            {
                m_pbgo.TransitionTimer = m_transitionTime + delay;
            }

            public void StopTransition()
            {
                m_pbgo.StopTransition();
            }

            public bool IsTransitioning { get { return m_pbgo.IsTransitioning; } }
            public bool PBGOIsHidden() { return m_pbgo.IsHidden; }
            public bool PBGOIsUp() { return m_pbgo.IsUp; }
        }
    }
};
