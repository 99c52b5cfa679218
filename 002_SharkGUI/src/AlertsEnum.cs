/*
 * Defines the alert kinds, each tagged with a readable label through DescriptionAttribute.
 */
using System.ComponentModel;

namespace SharkGUI
{
	public enum AlertsEnum
	{
		[Description("Print Start")] ALERT_BUILD_START,
		[Description("Print Complete")] ALERT_BUILD_COMPLETE,
		[Description("Print Abort")] ALERT_BUILD_ABORT,
		[Description("Low Cartridge")] ALERT_LOW_MATERIAL
	}
}
