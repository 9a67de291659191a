/*
 * Image formats for gallery loading; PNG is 0 and therefore the default.
 */
using UnityEngine;

public enum IOSGalleryLoadImageFormat : int {
	PNG     = 0,
	JPEG    = 1
}
