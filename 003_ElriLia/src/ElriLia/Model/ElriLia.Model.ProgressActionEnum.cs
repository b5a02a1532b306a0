/*
 * Defines four action values, numbered 0 (Download) to 3 (Check) in declaration order.
 */
namespace ElriLia.Model;

public enum ProgressActionEnum
{
	Download,
	Install,
	Renew,
	Check
}
