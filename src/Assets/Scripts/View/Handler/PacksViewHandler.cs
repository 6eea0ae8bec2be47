/*
 * Shows the level-pack menu, with three packs, lock overlays and completion counters. Open reads
 * which packs are unlocked from the "open_pack2"/"open_pack3" events in the save, shows the window
 * and binds the buttons and texts. OpenPack either unlocks a locked pack when enough levels are
 * done, recording the event and committing the save, or shakes the lock. For an already open pack
 * it stores the pack number in Main.Instance.loadPack and switches to the levels view.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Platform;
using Assets.Scripts.Domain;
using Assets.Scripts.Platform;
using DG.Tweening;
using Gamelogic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.View.Handler
{
    public class PacksViewHandler : MyViewHandler
    {
        protected override Expression<Func<object>> propertyExpression { get { return () => PacksView.IsVisible; } }
        const string OpenPack2Event = "open_pack2";
        const string OpenPack3Event = "open_pack3";
        /// <summary>
        /// Pack 3 unlocks when packs 1 and 2 together have at least this many completed levels.
        /// </summary>
        int Pack3_OpenThreshold = 60;
        
        public override bool OnBackButton()
        {
            Close();
            Views.titleViewHandler.Open();
            return true;
        }

        public void Open()
        {
            Views.titleViewHandler.Close();

            // The unlock state is read before any bindings, so the lock overlays and the lock
            // counters below match the saved events.
            var isPack2Open = save.events.Contains(OpenPack2Event);
            var isPack3Open = save.events.Contains(OpenPack3Event);
            
            OpenSelf();
            
            binding.SetOnClick(() => PacksView.Pack1, () => OpenPack(1));
            binding.SetOnClick(() => PacksView.Pack2, () => OpenPack(2));
            binding.SetOnClick(() => PacksView.Pack3, () => OpenPack(3));
            
            // On WebGL a separate button layout is shown, and OpenPack falls back to its locks
            // under "WebGLVersion/…".
            binding.SetVisible(() => PacksView.IsWebGL, Platf.Inst is WebGLPlatform);

            #region Bindings

            binding.SetOnClick(() => LevelsView.Back, () => OnBackButton());
            binding.SetOnClick(() => LevelsView.OpenShopView, Views.shopViewHandler.Open);

            #region Bindings 2

            const int defaultLevelsInPackCount = 30;
            int pack1LevelsInPackCount = Main.Instance.jsonMeta.levelsInPackCounts[1.ToString()];
            int pack2LevelsInPackCount = Main.Instance.jsonMeta.levelsInPackCounts[2.ToString()];
            int pack3LevelsInPackCount = Main.Instance.jsonMeta.levelsInPackCounts[3.ToString()];
            
            // Completed counts are clamped to the pack size, so 35 completed in a 30-level pack
            // shows "30/30".
            binding.SetText(() => PacksView.Pack1Status, Mathf.Clamp(save.GetCompletedOfPack(1).Count(), 0, pack1LevelsInPackCount) + "/" + pack1LevelsInPackCount);
            binding.SetText(() => PacksView.Pack2Status, Mathf.Clamp(save.GetCompletedOfPack(2).Count(), 0, pack2LevelsInPackCount) + "/" + pack2LevelsInPackCount);
            binding.SetText(() => PacksView.Pack3Status, Mathf.Clamp(save.GetCompletedOfPack(3).Count(), 0, pack3LevelsInPackCount) + "/" + pack3LevelsInPackCount);

            binding.SetVisible(() => PacksView.IsPack2Open, isPack2Open);
            binding.SetVisible(() => PacksView.IsPack3Open, isPack3Open);
            // Pack 2's lock counter is based on pack 1 alone, against a fixed 30. For example, 18
            // completed shows "18/30".
            if (!isPack2Open)
                binding.SetText(() => PacksView.Pack2LockStatus, Mathf.Clamp(save.GetCompletedOfPack(1).Count(), 0, defaultLevelsInPackCount) + "/" + defaultLevelsInPackCount);
            // Pack 3's lock counter sums packs 1 and 2. For example, 25 + 40 = 65 is clamped to 60
            // and shows "60/60".
            if (!isPack3Open)
                binding.SetText(() => PacksView.Pack3LockStatus, Mathf.Clamp(save.GetCompletedOfPack(1).Count() + save.GetCompletedOfPack(2).Count(), 0, Pack3_OpenThreshold) + "/" + Pack3_OpenThreshold);

            #endregion
            #endregion
        }

        /// <summary>
        /// Takes pack numbers 1–3. Any number other than a still-locked 2 or 3 goes to the last
        /// branch and opens that pack's levels.
        /// </summary>
        void OpenPack(int number)
        {
            if (number == 2 && !save.events.Contains(OpenPack2Event))
            {
                // The clamp to 30 makes this true once pack 1 has 30 or more completed levels.
                // With 18 it is false, and the lock shakes.
                bool canOpen = Mathf.Clamp(save.GetCompletedOfPack(1).Count(), 0, 30) == 30;
                
                // The normal layout's lock is used only when it is active in the hierarchy;
                // otherwise the WebGL layout's lock is found instead.
                var packLock = binding.Transform(() => PacksView.Pack2).Find("Lock");
                if (!packLock.gameObject.activeInHierarchy)
                {
                    packLock = binding.Transform(propertyExpression).Find("WebGLVersion/Button2/Lock");
                }
                
                if (!canOpen)
                {
                    packLock.DOShakePosition(0.5f, new Vector3(25, 0), vibrato: 10, randomness: 45);
                }
                else
                {
                    // All child images fade out with the lock. The pack shows as open only when
                    // the lock's own fade completes.
                    packLock.gameObject.GetComponentsInChildren<Image>().ToList().ForEach(x => x.DOFade(0, 0.5f));
                    packLock.gameObject.GetComponent<Image>().DOFade(0, 0.5f).OnComplete(() => binding.SetVisible(() => PacksView.IsPack2Open, true));
                    Singleton<SoundController>.Instance.Play("MAGIC_SPELL_Flyby_Whoosh_Airy_Pad_stereo");
                    // The event is added and committed at once, so the pack stays unlocked on
                    // later visits even though the fade is still running.
                    save.events.Add(OpenPack2Event);
                    save.Commit();
                }
            }
            else if (number == 3 && !save.events.Contains(OpenPack3Event))
            {
                // Same rule as the counter shown in Open: packs 1 and 2 together must reach
                // Pack3_OpenThreshold.
                bool canOpen =
                    Mathf.Clamp(save.GetCompletedOfPack(1).Count() + save.GetCompletedOfPack(2).Count(), 0, Pack3_OpenThreshold) ==
                    Pack3_OpenThreshold;
                
                var packLock = binding.Transform(() => PacksView.Pack3).Find("Lock");
                if (!packLock.gameObject.activeInHierarchy)
                {
                    packLock = binding.Transform(propertyExpression).Find("WebGLVersion/Button3/Lock");
                }
                
                if (!canOpen)
                {
                    packLock.DOShakePosition(0.5f, new Vector3(25, 0), vibrato: 10, randomness: 45);
                }
                else
                {
                    packLock.gameObject.GetComponentsInChildren<Image>().ToList().ForEach(x => x.DOFade(0, 0.5f));
                    packLock.gameObject.GetComponent<Image>().DOFade(0, 0.5f).OnComplete(() => binding.SetVisible(() => PacksView.IsPack3Open, true));
                    Singleton<SoundController>.Instance.Play("MAGIC_SPELL_Flyby_Whoosh_Airy_Pad_stereo");
                    save.events.Add(OpenPack3Event);
                    save.Commit();
                }
            }
            else
            {
                // The pack number is stored before the levels view opens.
                Main.Instance.loadPack = number;

                Close();

                Views.levelsViewHandler.Open();
            }
        }
    }
}
