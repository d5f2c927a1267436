/*
 * Lists five text alignments, left through natural, numbered zero to four.
 */
namespace NextStep {
    public enum NSTextAlignment { NSLeftTextAlignment = 0, NSRightTextAlignment = 1, NSCenterTextAlignment = 2, NSJustifiedTextAlignment = 3, NSNaturalTextAlignment = 4 }
}
