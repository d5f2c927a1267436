/*
 * Wraps a single arithmetic operator character as a leaf node of the designer tree and evaluates
 * it over two operands. Every static applyOperator overload funnels into the double version, which
 * handles '+', '-', '*' and '/'. The operand overloads first turn each operand into a number and
 * count a null operand as 0. The reversed variants and invert use the pairing in
 * inversionOperator, so a stored '-' applied reversed adds, and invert changes the node's own
 * operator in place.
 */
namespace TelnoNo.DataModel {
using NextStep;
using NextStep.Definitions;

public class DesignerOperator : DesignerNode {
    private char _operator;//unichar
    public static DesignerOperator operatorWithUnichar(char op) {
        return new DesignerOperator().initWithUnichar(op);
    }
    public override NSString key() {
        return shortClassName(typeof(DesignerOperator));
    }
    public DesignerOperator initWithUnichar(char op) {
        base.init();
        _operator = op;
        return this;
    }
    public NSString stringValue() {
        // Turns the single character into a one-character string.
        return NSString.stringWithFormat("{0}",_operator+"");
    }
    public override NSString objectValueUsing(DesignerUnitsManager unitsManager) {
        return this.stringValue();
    }
    public override int numberOfChildrenInView(IDesignerRenderingProtocol view) {
        // Reports -1 children, and childAtIndex gives null for any index, so no child is ever
        // produced.
        return -1;
    }
    public override NSObject childAtIndex(int index,IDesignerRenderingProtocol view) {
        return null;
    }
    public static double applyOperator(char operator_,double aValue,double bValue) {
        switch(operator_)
        {
        case '+':
            return aValue + bValue;
        case '-':
            return aValue - bValue;
        case '*':
            return aValue * bValue;
        case '/':
            // Division by zero yields 1.0 rather than infinity or NaN: 5 / 0 gives 1.0.
            return bValue == 0 ? 1.0 : aValue / bValue;
        default:
            // Any other character returns aValue unchanged and ignores bValue.
            return aValue;
        }
    }
    public static double applyOperator(char operator_,DesignerOperand a,DesignerOperand b) {
        double aValue = (a != null ? a.doubleValue() : 0);
        double bValue = (b != null ? b.doubleValue() : 0);
        return applyOperator(operator_,aValue,bValue);
    }
    public static double applyOperator(char operator_,DesignerOperand a,DesignerOperand b,DesignerOperand contextualOperand) {
        // Unlike the two-operand overload, each operand is evaluated against contextualOperand
        // rather than read through doubleValue.
        double aValue = (a != null ? a.evaluateUsing(contextualOperand) : 0);
        double bValue = (b != null ? b.evaluateUsing(contextualOperand) : 0);
        return applyOperator(operator_,aValue,bValue);
    }
    public double applyToOperand(DesignerOperand a,DesignerOperand b,DesignerOperand contextualOperand) {
        return applyOperator(_operator,a,b,contextualOperand);
    }
    /// <summary>
    /// Gives the operator that undoes this one: '+' and '-' swap, as do '*' and '/'.
    /// </summary>
    public static char inversionOperator(char operator_) {
        switch(operator_) {
        case '+':
            return '-';
        case '-':
            return '+';
        case '*':
            return '/';
        case '/':
            return '*';
        default:
            return operator_;
        }
    }
    public static double applyOperatorReversed(char operator_,double aValue,double bValue) {
        // Example: '+' with 5 and 3 gives 5 - 3 = 2, and '/' with 6 and 2 gives 6 * 2 = 12.
        return applyOperator(inversionOperator(operator_),aValue,bValue);
    }
    public static double applyOperatorReversed(char operator_,DesignerOperand a,DesignerOperand b) {
        return applyOperatorReversed(operator_,a.doubleValue(),b.doubleValue());
    }
    public double applyInvertedToValue(double aValue,double bValue) {
        return applyOperatorReversed(_operator,aValue,bValue);
    }
    public void invert() {
        // Characters other than the four operators are left as they are.
        switch(_operator) {
        case '+':
            _operator = '-';
            break;
        case '-':
            _operator = '+';
            break;
        case '*':
            _operator = '/';
            break;
        case '/':
            _operator = '*';
            break;
        }
    }
    public bool isInverting() {
        switch(_operator) {
        case '-':
        case '/':
            return true;
        default:
            return false;
        }
    }
    public bool isNegative() {
        return _operator == '-';
    }
    public bool isAdditive() {
        switch(_operator) {
        case '+':
        case '-':
            return true;
        default:
            return false;
        }
    }
    public char operator_() {
        return _operator;
    }
}

}
