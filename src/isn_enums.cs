/// <summary>
/// Device idiom codes; Undefined is -1, so the default value 0 means Phone, not Undefined.
/// </summary>
public enum ISN_InterfaceIdiom : int {
	Phone 		= 0, 
	Pad 		= 1,
	Undefined   = -1
}

public enum ISN_InAppType : int {
	Consumable    = 0,
	NonConsumable = 1
}

public enum iAdGravity : int {
	TOP    = 0,
	BOTTOM = 1
}

/// <summary>
/// Yes is 0 and No is 1, so Convert.ToInt32(true), which gives 1, corresponds to No rather than
/// Yes.
/// </summary>
public enum ISN_Bool : int {
	Yes = 0,
	No  = 1
}

public enum ISN_SoomlaProvider : int {	
	FACEBOOK		= 0, 
	FOURSQUARE	    = 1, 
	GOOGLE          = 2,
	LINKEDIN	    = 3, 
	MYSPACE		    = 4, 
	TWITTER         = 5,
	YAHOO		    = 6, 
	SALESFORCE	    = 7, 
	YAMMER          = 8,
	RUNKEEPER       = 9,
	INSTAGRAM       = 10,
	FLICKR          = 11
}

public enum ISN_ImageSource : int {
	Library = 0, 
	Album   = 1,
	Camera   = 2
}

/// <summary>
/// Numbering starts at 1, so the default value 0 names no member.
/// </summary>
public enum ISN_SoomlaEvent : int {
	STARTED   = 1, 
	FINISHED  = 2,
	CANCELLED = 3,
	FAILED    = 4
}

public enum ISN_SoomlaAction : int {
	UPDATE_STATUS  = 0, 
	UPDATE_STORY   = 1,
	UPLOAD_IMAGE   = 2,
	GET_CONTACTS   = 3,
    GET_FEED       = 4
}
