/// <summary>
/// Picker modes are numbered 1 to 4; the default value 0 names no member.
/// </summary>
public enum IOSDateTimePickerMode : int
{ 		
	Time			= 1,
	Date			= 2,
	DateAndTime		= 3,
	CountdownTimer  = 4
}
