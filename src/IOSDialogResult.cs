/*
 * Dialog outcomes are numbered 0 to 4, so YES is the default value.
 */
using UnityEngine;

public enum IOSDialogResult : int {
	YES 	= 0,
	NO 		= 1,
	RATED 	= 2,
	REMIND	= 3,
	DECLINED = 4
}
