/*
 * Declares an empty NSObject subclass with no fields or methods of its own.
 */
namespace TelnoNo.DataModel
{
    using NextStep;

    class DesignerRepeat : NSObject
    {

    }
}
