using UnityEngine;

/// <summary>
/// Purchased is 0, the value of an unset state.
/// </summary>
public enum InAppPurchaseState{
	Purchased = 0,
	Failed = 1,
	Deferred = 2,
	Restored = 3
}
    
/// <summary>
/// SKErrorNone is 8, not 0. A default-initialized code reads as SKErrorUnknown.
/// </summary>
public enum IOSTransactionErrorCode : int {
	SKErrorUnknown = 0,
	SKErrorClientInvalid = 1, // client is not allowed to issue the request, etc.
	SKErrorPaymentCanceled = 2, // user cancelled the request, etc.
	SKErrorPaymentInvalid = 3, // purchase identifier was invalid, etc.
	SKErrorPaymentNotAllowed = 4, // this device is not allowed to make the payment
	SKErrorStoreProductNotAvailable = 5, // Product is not available in the current storefront
	SKErrorPaymentNoPurchasesToRestore = 6,//no previously purchasing products to restore
	SKErrorPaymentServiceNotInitialized = 7,
	SKErrorNone = 8
}
