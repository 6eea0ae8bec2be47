/*
 * Base platform layer: most members are empty virtual hooks or fixed default values that platform
 * subclasses override. A few have working defaults. LoadSaveInit loads "save.json" into
 * Main.Instance.save and then calls OnLoadSave. SaveGame writes the given save to a file, and
 * SaveOnExchangeCells commits the current save. SetLanguage picks the localization language. The
 * price text and the ad-removal flag come straight from the shop lot's own fields. IsDebug is not
 * virtual, so subclasses cannot change it.
 */
using I2.Loc;
using UnityEngine;
using Assets.Scripts;

namespace Assets.MeldeFen.Common.Platform
{
    public abstract class AbstractPlatform 
    {
        public virtual void InitPlatform(){}
        public virtual void InitGameServices()
        {
        }

        public virtual void InitPaymentServices()
        {
        }

        public virtual void loadPlayer(string playerId)
        {
        }

        public virtual void leaveRoom()
        {
        }

        public virtual void InitAnalytics()
        {
        }

        public virtual void unRegisterFromNotifications()
        {
        }

        public virtual void registerForNotifications()
        {
        }

        public virtual void purchaseProduct(string productId)
        {
        }

        public virtual void CheckPrerequisites()
        {
        }

        public virtual string PlayerId { get { return "not_implemented"; } }
        /// <summary>
        /// Defaults to PlayerId, so a subclass that overrides only PlayerId also changes the
        /// displayed name.
        /// </summary>
        public virtual string MyName { get { return PlayerId; } }
        public virtual string MyPictureUrl { get { return "http://studio.example/img/numbers.png"; } }
        public virtual string AppUrl { get { return "http://studio.example/"; } }

        //FOR WEBGL
        public virtual bool IsTextNoteVisible { get { return true; } }
        public virtual bool IsRateVisible { get { return true; } }
        public virtual bool IsInviteVisible { get { return false; } }
        public virtual bool CanTakeAShot { get { return false; } }
        public bool IsDebug { get { return false; } }

        public virtual string GetPriceTextByLot(Scripts.ShopLot lot)
        {
            return lot.priceText;
        }

        public virtual bool NotOnline()
        {
            return false;
        }

        public virtual void SetLowFramerate()
        {
        }

        public virtual void SetHighFramerate()
        {
        }

        public virtual void GetCloudSave()
        {
        }

        public virtual void LoadSaveInit()
        {
            // The save is assigned to Main.Instance before OnLoadSave is called, so the callback
            // sees the loaded data.
            Main.Instance.save = Main.LoadSave("save.json");
            Main.Instance.OnLoadSave();
        }

        public virtual void SaveGame(Scripts.Domain.Save save, string path, bool force = false)
        {
            Utils.MyFileUtils.SafeWriteToFile(save, path);
        }

        public virtual bool CanRemoveAds(Scripts.ShopLot lot)
        {
            return lot.removesAds;
        }

        public virtual void SetLanguage()
        {
            var allLang = I2.Loc.LocalizationManager.GetAllLanguages(true);

            // The system language's enum name, such as "German", is matched against the
            // localization's language names. When it is absent, the language falls back to
            // English.
            if (allLang.Contains(Application.systemLanguage.ToString()))
                I2.Loc.LocalizationManager.CurrentLanguage = Application.systemLanguage.ToString();
            else
                I2.Loc.LocalizationManager.CurrentLanguage = "English";

            // In the editor this overrides the choice above, so the editor always runs in English.
            if(Application.isEditor)
                I2.Loc.LocalizationManager.CurrentLanguage = "English";
        }

        public virtual void GetCloudSave_OnPurchase()
        {
        }

        public virtual void InitChecks()
        {
            
        }

        public virtual void SaveOnExchangeCells()
        {
            // Each cell swap during play commits the current save here, and subclasses may
            // override this to defer saving.
            Main.Instance.save.Commit();
        }
    }
}
