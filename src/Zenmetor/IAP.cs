/*
 * Gives the game a static purchase API backed by a Java billing object that it reaches through
 * Android JNI. Init builds that object from the current Unity activity and a market public key,
 * keeps a global reference and cached method IDs in static fields, and then sends the product
 * identifiers through the same validation step that ValidateProducts uses. Validation wraps each
 * identifier in a Product, compares the new set with validatedProducts, and raises
 * onProductsValidated with whether the set changed. StartTransaction reaches the Java buyProduct
 * method only once validatedProducts holds a product, so Init must be called first, and Destroy
 * releases the Java object.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor
{
	/// <summary>
	/// Generic IAP wrapper class
	/// </summary>

	public static class IAP
	{
		/// <summary>
		/// Global JNI reference to the Java billing object created in Init; it is IntPtr.Zero
		/// before Init and after Destroy, and Destroy checks this so it never releases the
		/// reference twice.
		/// </summary>
		private static IntPtr m_zenmetorGoogleIAP = IntPtr.Zero;
		/// <summary>
		/// Method IDs for the Java class are looked up once in Init and reused on every call; they
		/// are not object references, so Destroy does not delete them.
		/// </summary>
		private static IntPtr m_buyProductMethod = IntPtr.Zero;
		private static IntPtr m_getTransactionStatusMethod = IntPtr.Zero;
		private static IntPtr m_retrieveProductMethod = IntPtr.Zero;
		private static IntPtr m_onIAPDestroyMethod = IntPtr.Zero;
#region EVENTS
		/// <summary>
		/// Delegate method reports a IAP transaction has ended successfully.
		/// </summary>
		public static event System.Action<string, string, string> onTransactionCompleted = delegate {};
		
		/// <summary>
		/// Delegate method reports that a transaction has failed.
		/// </summary>
		public static event System.Action<string, string, int> onTransactionFailed = delegate {};

		/// <summary>
		/// Delegate method reports that a transaction has been cancelled.
		/// </summary>
		public static event System.Action<string> onTransactionCancelled = delegate {};

		/// <summary>
		/// Delegate method reports that a transaction has been restored.
		/// </summary>
		public static event System.Action<string, string, string> onTransactionRestored = delegate {};

		/// <summary>
		/// Delegate method reports that a transaction has been initiated.
		/// </summary>
		public static event System.Action<string> onTransactionStarted = delegate {};

		/// <summary>
		/// Delegate method reports that products have been validated.
		/// </summary>
		public static event System.Action<bool> onProductsValidated = delegate {};

		/// <summary>
		/// Delegate method reports that restore process has been finished
		/// </summary>
		public static event System.Action onFinishedRestoring = delegate {};
		
		/// <summary>
		/// Delegate method reports that restore process has been finished with an error
		/// </summary>
		public static event System.Action<string, int> onFinishedRestoringWithError = delegate {};
#endregion

#region PUBLIC API
		public static void StartProcessing()
		{
			platform.StartProcessing();
		}
		
		public static void StopProcessing()
		{
			platform.StopProcessing();
		}

		/// <summary>
		/// Validates the given product identifiers.
		/// </summary>
		/// <exception cref="ArgumentNullException">Thrown if identifiers parameter is null</exception>
		/// <exception cref="ArgumentException">Thrown if identifiers parameter is empty</exception>
		public static void ValidateProducts(string[] products)
		{
			// Null and empty arrays are rejected here; an empty array would otherwise always be
			// judged "no change" and leave the current product list in place.
			if (products == null)
				throw new System.ArgumentNullException("products", "Array of product identifiers must not be null");
			else if (products.Length == 0)
				throw new System.ArgumentException("Array of product identifiers must not be empty", "products");
			
			platform.ValidateProducts(products);
		}
		
		/// <summary>
		/// Replaced as a whole, not edited, when validation finds a different set, so a caller
		/// still holding the earlier list keeps seeing the earlier products.
		/// </summary>
		private static List<Product> _validatedProducts = new List<Product>();
		
		/// <summary>
		/// Returns a current set of validated products.
		/// </summary>
		public static List<Product> validatedProducts
		{
			// Returns the stored list itself rather than a copy, so a caller's changes reach the
			// list that later validations compare against and that the purchase check counts.
			get { return IAP._validatedProducts; }
			private set { IAP._validatedProducts = value; }
		}

		/// <summary>
		/// Starts a purchase of the given product.
		/// </summary>
		/// <param name="product"></param>
		/// <exception cref="ArgumentNullException">Thrown if product identifier parameter is a null</exception>
		public static void StartTransaction(string product)
		{
			// Only null is rejected; an empty identifier is still passed to the Java buyProduct
			// call.
			if (product == null)
				throw new System.ArgumentNullException("product", "Product identifier must not be null");

			platform.BuyIAPWithProductID(product);
		}
		
		public static void RestoreCompletedTransactions()
		{
			platform.RestoreCompletedTransactions();
		}
		
		/// <summary>
		/// Finalizes a transaction of the given product.
		/// </summary>
		/// <param name="productID"></param>
		/// <exception cref="ArgumentNullException">Thrown if product identifier parameter is a null</exception>
		public static void FinalizeTransaction(string productID)
		{
			if (productID == null)
				throw new System.ArgumentNullException("productID", "Product identifier must not be null");

			platform.FinalizeIAPTransaction(productID);
		}

		/// <returns>True if it's allowed to make a payments with current user's settings</returns>
		public static bool IsEnabled()
		{
			return platform.IsEnabled();
		}
#endregion
		
#region IMPLEMENTATION
		private static class platform
		{
			/// <summary>
			/// Each Product carries only its identifier, so the equality checks during validation
			/// in effect compare identifiers.
			/// </summary>
			public static void ValidateProducts(string[] products)
			{
				foreach (string i in products)
				{
					_updatedProducts.Add(new Product(i));
				}
				// Runs straight after the list is filled; it resets _updatedProducts, so every
				// validation run starts from an empty list.
				finishProductsValidation();
			}
			
			public static void BuyIAPWithProductID(string product)
			{
				// Init fills this list the first time it validates a non-empty array, so an empty
				// list is read as Init not having run, and the purchase is refused with a log
				// entry instead of a JNI call.
				if (IAP.validatedProducts.Count > 0)
				{
					// The Java string is a local reference made for this one call and deleted
					// right after it, so repeated purchases do not pile up local references.
					IntPtr jproductId = AndroidJNI.NewStringUTF(product);
					AndroidJNI.CallVoidMethod(m_zenmetorGoogleIAP, m_buyProductMethod, new jvalue[] { new jvalue { l = jproductId } });
					AndroidJNI.DeleteLocalRef(jproductId);	
				}
				else
					Debug.LogError("IAP BuyProduct() error: IAP wasn't initialised. Call for IAP.Init function first");
			}
			
			public static void RestoreCompletedTransactions()
			{	
			}
			
			public static void FinalizeIAPTransaction(string productID)
			{
			}

			public static void StartProcessing()
			{
			}

			public static void StopProcessing()
			{
			}
			
			public static bool IsEnabled()
			{
				return true;
			}
		}
#endregion

#region ANDROID

        /// <summary>
        /// Both arguments must be non-null; otherwise no Java object is created, only an error is
        /// logged, and validatedProducts is left unchanged.
        /// </summary>
        public static void Init(string[] products, string marketPublicKey)
        {
            if (products != null && marketPublicKey != null)
            {
                IntPtr zenmetorDebugJNIClass = AndroidJNI.FindClass("com/zenmetor/android/iap/ZenmetorDebug");
                IntPtr debugLogEnabledFieldId = AndroidJNI.GetStaticFieldID(zenmetorDebugJNIClass, "m_debugLogEnabled", "Z");
                // Switches off the Java debug logging by writing its static boolean field before
                // the billing object is created.
                AndroidJNI.SetStaticBooleanField(zenmetorDebugJNIClass, debugLogEnabledFieldId, false);

                IntPtr playerJNIClass = AndroidJNI.FindClass("com/unity3d/player/UnityPlayer");
                // currentActivity is the static Activity field of Unity's player class, and the
                // billing object is constructed with it.
                IntPtr jclassInstFieldID = AndroidJNI.GetStaticFieldID(playerJNIClass, "currentActivity", "Landroid/app/Activity;");

                IntPtr activity = AndroidJNI.GetStaticObjectField(playerJNIClass, jclassInstFieldID);
                Debug.Log("IAP: current UnityPlayer activity " + getJNIObjectClassName(activity));

                IntPtr zenmetorGoogleIAPJNIClass = AndroidJNI.FindClass("com/zenmetor/android/iap/ZenmetorGoogleIAP");

                // "<init>" with this signature selects the Java constructor that takes an Activity
                // and a String, matching the two jvalues passed below.
                IntPtr initMethodID = AndroidJNI.GetMethodID(zenmetorGoogleIAPJNIClass,
                                                             "<init>",
                                                             "(Landroid/app/Activity;Ljava/lang/String;)V");

                IntPtr marketPublicKeyString = AndroidJNI.NewStringUTF(marketPublicKey);
                IntPtr zenmetorGoogleIAP = AndroidJNI.NewObject(zenmetorGoogleIAPJNIClass, 
                                                           initMethodID, 
                                                           new jvalue[] { new jvalue { l = activity }, 
                                                                          new jvalue { l = marketPublicKeyString } });

                // NewObject returns a local reference, which JNI does not keep valid beyond the
                // current native frame; the global reference stored here stays valid until Destroy
                // deletes it.
                m_zenmetorGoogleIAP = AndroidJNI.NewGlobalRef(zenmetorGoogleIAP);
                Debug.Log("IAP: ZenmetorGoogleIAP global ref " + m_zenmetorGoogleIAP);

                // The method IDs are taken from the class reference before that reference is
                // deleted below; they are not references themselves, so they remain usable
                // afterwards.
                m_buyProductMethod = AndroidJNI.GetMethodID(zenmetorGoogleIAPJNIClass, "buyProduct", "(Ljava/lang/String;)V");
                m_onIAPDestroyMethod = AndroidJNI.GetMethodID(zenmetorGoogleIAPJNIClass, "onIAPDestroy", "()V");
                m_getTransactionStatusMethod = AndroidJNI.GetMethodID(zenmetorGoogleIAPJNIClass, "getTransactionStatus", "()I");
                m_retrieveProductMethod = AndroidJNI.GetMethodID(zenmetorGoogleIAPJNIClass,
                                                                 "retrieveProduct", "()Ljava/lang/String;");
                                                                 

                // Frees the local references taken above; the billing object's global reference
                // and the cached method IDs are not affected.
                AndroidJNI.DeleteLocalRef(marketPublicKeyString);
                AndroidJNI.DeleteLocalRef(zenmetorGoogleIAPJNIClass);
                AndroidJNI.DeleteLocalRef(activity);
                AndroidJNI.DeleteLocalRef(playerJNIClass);
                AndroidJNI.DeleteLocalRef(zenmetorDebugJNIClass);

                // Runs the same validation as IAP.ValidateProducts but skips its empty-array
                // check, so this fills validatedProducts and raises onProductsValidated.
                platform.ValidateProducts(products);
            } 
            else 
            {
                Debug.LogError("IAP Init() error: ICInAppPurchaseDelegate instance is null");
            }
        }
        
        /// <summary>
        /// Notifies the Java object through onIAPDestroy before dropping the global reference;
        /// clearing the field makes a second call do nothing.
        /// </summary>
        public static void Destroy()
        {
            if (m_zenmetorGoogleIAP != IntPtr.Zero)
            {
                AndroidJNI.CallVoidMethod(m_zenmetorGoogleIAP, m_onIAPDestroyMethod, new jvalue[] { });
                AndroidJNI.DeleteGlobalRef(m_zenmetorGoogleIAP);
                m_zenmetorGoogleIAP = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Builds the name by calling obj.getClass().getName() through JNI; Init uses it for its
        /// log line.
        /// </summary>
        private static string getJNIObjectClassName(IntPtr obj)
        {
            IntPtr classJNIClass = AndroidJNI.FindClass("java/lang/Class");
            IntPtr objJNIClass = AndroidJNI.FindClass("java/lang/Object");
            IntPtr methodID = AndroidJNI.GetMethodID(classJNIClass, "getName", "()Ljava/lang/String;");
            IntPtr getClassMethod = AndroidJNI.GetMethodID(objJNIClass, "getClass", "()Ljava/lang/Class;");
            IntPtr jclassObj = AndroidJNI.CallObjectMethod(obj, getClassMethod, new jvalue[] {});
            string result = AndroidJNI.CallStringMethod(jclassObj, methodID, new jvalue[] {});
            // The Class object and both class references are local and are released here; the name
            // has already been copied into a managed string.
            AndroidJNI.DeleteLocalRef(jclassObj);
            AndroidJNI.DeleteLocalRef(objJNIClass);
            AndroidJNI.DeleteLocalRef(classJNIClass);
            return result;
        }
#endregion

#region INTERNAL LOGIC
		/// <summary>
		/// Concrete implementation of IAP product
		/// </summary>
		public class Product
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="Zenmetor.IAP.Product"/> class.
			/// </summary>
			/// <param name="identifier">Product identifier.</param>
			public Product(string identifier)
			{
				// Only the identifier is set here, so the other strings stay null and price stays
				// 0; products built this way are what validation compares.
				productIdentifier = identifier;
			}
			
			/// <summary>
			/// Initializes a new instance of the <see cref="Zenmetor.IAP.Product"/> class.
			/// </summary>
			/// <param name="title"></param>
			/// <param name="description"></param>
			/// <param name="identifier"></param>
			/// <param name="price"></param>
			/// <param name="priceString"></param>
			/// <param name="currency"></param>
			/// <param name="code"></param>
			/// <param name="locale"></param>
			public Product(string title, 
			               string description, 
			               string identifier, 
			               decimal price, 
			               string priceString, 
			               string currency, 
			               string code, 
			               string locale)
			{
				this.title = title;
				this.description = description;
				this.productIdentifier = identifier;
				this.price = price;
				this.priceAsString = priceString;
				this.currencySymbol = currency;
				this.currencyCode = code;
				this.localeIdentifier = locale;
			}
			
			private Product()
			{
			}
			
			public string description {get;private set;}

			public string title {get;private set;}

			public string productIdentifier {get;private set;}
			
			public decimal price {get;private set;}

			public string priceAsString {get;private set;}

			public string currencySymbol {get;private set;}

			public string currencyCode {get;private set;}

			public string localeIdentifier {get;private set;}
			
			/// <summary>
			/// Any object that is not a Product, including null, is unequal; a Product is handed to
			/// the field-by-field overload.
			/// </summary>
			public override bool Equals(object T)
			{
				Product p = T as Product;
				if (p != null)
					return Equals(p);
				return false;
			}
			
			public bool Equals(Product other)
			{
				// All eight properties must match, so two products with the same identifier but a
				// different price or title count as different, and validation reports a change.
				return (description == other.description
				        && title == other.title
				        && productIdentifier == other.productIdentifier
				        && price == other.price
				        && priceAsString == other.priceAsString
				        && currencySymbol == other.currencySymbol
				        && currencyCode == other.currencyCode
				        && localeIdentifier == other.localeIdentifier);
			}
		}
		
		/// <summary>
		/// Gathers the products of the run in progress; finishProductsValidation either adopts this
		/// list as the validated set or discards it, and always starts a fresh one.
		/// </summary>
		private static List<Product> _updatedProducts = new List<Product>();

		private static void finishProductsValidation()
		{
			bool hasDiff = false;

			// With equal counts, a change means some new product is missing from the current list
			// under Product.Equals. For example, current [A, B] and new [B, A] is no change, while
			// current [A, B] and new [A, C] is a change.
			if (_updatedProducts.Count == validatedProducts.Count)
			{
				foreach (Product p in _updatedProducts)
				{
					if (!validatedProducts.Contains(p))
					{
						hasDiff = true;
						break;
					}
				}
			}
			else if (_updatedProducts.Count > 0)
			{
				// Different counts with a non-empty new list are always a change, for example
				// current [A] and new [A, B]; a new list of zero products never is, so the current
				// set is kept.
				hasDiff = true;
			}

			// When nothing changed, the current list object is kept, so references that callers
			// already hold stay current.
			if (hasDiff)
				_validatedProducts = _updatedProducts;

			// The reset happens whether or not the list was adopted, so the next run never appends
			// to the list now in validatedProducts.
			_updatedProducts = new List<Product>();
			// The event starts with an empty delegate, so it can be raised with no subscriber; the
			// argument is true only when validatedProducts was just replaced.
			onProductsValidated(hasDiff);
		}
#endregion
	}
}
