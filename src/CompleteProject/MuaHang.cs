using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;


namespace CompleteProject
{
    // Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
    public class MuaHang : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Set only in Start, so it stays null until this component's first frame.
        /// </summary>
        public static MuaHang instance;
        /// <summary>
        /// Static, so the initialized store is shared by every instance and kept across scene
        /// reloads of this component.
        /// </summary>
        static IStoreController m_StoreController;          // The Unity Purchasing system.
        static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
        

        public static string itemTest1 = "com.syvazo.namhaifun.itemtest1";

        // Apple App Store-specific product identifier for the subscription product.
        private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";

        private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";

        private string idMuaHang;
        private bool isRestore;

        private static Action<bool> onGetRestore;

        void Start()
        {
            instance = this;    
        }
        /// <summary>
        /// Every id is registered as Consumable, so repeat purchases of the same id are allowed.
        /// Once both store references are set, later calls with a different list are ignored.
        /// </summary>
        public void InitializePurchasing(List<string> lstID)
        {
            if (IsInitialized())
            {
                return;
            }
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            for (int i = 0; i < lstID.Count; i++)
            {
                builder.AddProduct(lstID[i], ProductType.Consumable);
            }
            UnityPurchasing.Initialize(this, builder);
        }


        private bool IsInitialized()
        {
            // Only say we are initialized if both the Purchasing references are set.
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }

        /// <summary>
        /// The id is recorded before the initialization check. ProcessPurchase compares against the
        /// last id requested here, even when this request failed.
        /// </summary>
        public void BuyProduct(string productId)
        {
            // If Purchasing has been initialized ...
            idMuaHang = productId;
            if (IsInitialized())
            {
                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.
                Product product = m_StoreController.products.WithID(idMuaHang);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    Logger.LogMessage(string.Format("ProductID: '{0}'", product.definition.id), null);
                    // asynchronously.
                    m_StoreController.InitiatePurchase(product);
                    // Otherwise ...
                }
                else
                {
                    Logger.LogMessage("ProductID: FAIL.", null);
                }
            }
            else
            {
                Logger.LogMessage("ProductID FAIL. Not initialized.", null);
            }
        }

        // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google.
        // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized())
            {
                // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
                Logger.LogMessage("Restore FAIL. Not initialized.", null);
                // Both store references are needed beyond this point, so restoring stops until
                // OnInitialized has run.
                return;
            }
            // If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                // ... begin restoring purchases
                Logger.LogMessage("Restore started ...", null);

                // Fetch the Apple store-specific subsystem.
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
                // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions((result) => {
                    // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                    // no purchases are available to be restored.
                    Logger.LogMessage("Restore continuing: " + result, null);
                });
                // Otherwise ...
            }
            else
            {
                // We are not running on an Apple device. No work is necessary to restore purchases.
                Logger.LogMessage("Restore FAIL. Not supported on this platform. Current = " + Application.platform, null);
            }
        }


        /// <summary>
        /// Only after this callback does IsInitialized return true, which is what BuyProduct and
        /// RestorePurchases depend on.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Overall Purchasing system, configured with products for this application.
            m_StoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            m_StoreExtensionProvider = extensions;
        }


        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
            Logger.LogMessage("OnInitializeFailed InitializationFailureReason:" + error, null);
        }

        /// <summary>
        /// The loading popup is hidden first, so it closes on both the matched and the unmatched
        /// branch.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            PopupAndLoadingScript.instance.HideLoading();
            // A consumable product has been purchased by this user.
            if (String.Equals(args.purchasedProduct.definition.id, idMuaHang, StringComparison.Ordinal))
            {
                PopupAndLoadingScript.instance.messageSytem.ShowMessage("Mua thành công vật phẩm " + args.purchasedProduct.definition.id);
                string receipt = args.purchasedProduct.receipt;
                // The raw store receipt is sent under the same event name on every platform.
                JObject joData = new JObject();
                joData["evt"] = "iap_ios";
                joData["receipt_encoded64"] = receipt;
                GameControl.instance.cubeia.SendServiceTransport(joData);

                // Complete tells the store the transaction is finished, so it will not be
                // delivered again. The receipt has only been sent at this point, not acknowledged.
                return PurchaseProcessingResult.Complete;
            }
            // Or ... an unknown product has been purchased by this user.
            else
            {
                PopupAndLoadingScript.instance.messageSytem.ShowMessage("Không tìm thấy vật phẩm " + args.purchasedProduct.definition.id);
                // Also Complete, so an unmatched purchase is consumed without its receipt reaching
                // the server.
                return PurchaseProcessingResult.Complete;
            }
        }

        /// <summary>
        /// Shows the message and hides the loading popup for every failure reason.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage("Mua vật phẩm không thành công!");
            PopupAndLoadingScript.instance.HideLoading();
        }
    }
}
