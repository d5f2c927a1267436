/*
 * Models an arithmetic expression of two operands joined by an operator, and it stands in wherever
 * a DesignerNumber is expected. Construction retains both operands and the operator, then searches
 * the operands for a number to solve for. It checks the second operand first, then the first, and
 * descends into nested expressions. Evaluation hands both operands to the operator. setDoubleValue
 * works in reverse: it asks the chosen number to solve for a target value. solveFor lets an
 * enclosing expression adjust the target first, then undoes this expression's own operator.
 */
using System.Windows.Forms;



using NextStep;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace TelnoNo.DataModel
{
	public class DesignerExpression : DesignerNumber {
		private DesignerOperand _firstOperand;
		private DesignerOperator _operator;
		private DesignerOperand _secondOperand;

		/// <summary>
		/// The number that setDoubleValue changes when the expression is given a value; it is null
		/// when no operand, searched recursively, is exactly a DesignerNumber.
		/// </summary>
		private DesignerNumber _numberToBeSolvedFor;

		/// <summary>
		/// Returns an already retained instance, so the caller owns it.
		/// </summary>
		public static DesignerExpression expressionWithOperand(DesignerOperand a, char op, DesignerOperand b) {
			return (DesignerExpression) new DesignerExpression().initWithOperand(a, op, b).retain();
		}

		public override void dealloc() {
			base.dealloc();
		}

		public DesignerExpression initWithOperand(DesignerOperand a, char op, DesignerOperand b) {
			base.init();
			// A null operand is stored as null rather than retained.
			_firstOperand = a ? (DesignerOperand) a.retain() : null;
			_secondOperand = b ? (DesignerOperand) b.retain() : null;
			_operator = (DesignerOperator) DesignerOperator.operatorWithUnichar(op).retain();
			// Must run after both operands are stored, because the search reads them.
			this.scanForAndSetNumberToBeSolvedFor();
			return this;
		}

		public DesignerOperand firstOperand() {
			return _firstOperand;
		}

		public DesignerOperator operator_() {
			return _operator;
		}

		public DesignerOperand secondOperand() {
			return _secondOperand;
		}

		/// <summary>
		/// Unlike initWithOperand, the setters store the operand without retaining it and do not
		/// redo the search for the number to solve for.
		/// </summary>
		public void setFirstOperand(DesignerOperand firstOperand) {
			_firstOperand = firstOperand;
		}

		public void setSecondOperand(DesignerOperand secondOperand) {
			_secondOperand = secondOperand;
		}

		public override NSString stringValueUsing(DesignerUnitsManager unitsManager, bool fullyQualifyNames) {
			// For operands "width" and "10" with operator "+" this gives "width + 10", or "(width
			// + 10)" when hasParentheses is true.
			NSString str = NSString.stringWithFormat("{0} {1} {2}", _firstOperand != null ? _firstOperand.stringValueUsing(unitsManager, fullyQualifyNames) : null, (_operator != null ? _operator.stringValue() : null), _secondOperand != null ? _secondOperand.stringValueUsing(unitsManager, fullyQualifyNames) : null);
			if(this.hasParentheses())
				return NSString.stringWithFormat("({0})", str);
			else
				return str;
		}

		/// <summary>
		/// The parent argument is not used; a non-attribute operand always gets this expression as
		/// its parent, while attribute operands keep theirs.
		/// </summary>
		public void setParent(DesignerNode parent, bool flag, DesignerOperand operand)
		{
			if(operand != null && (!operand.isAttribute()))
				operand.setParent(this, true);
		}

		public override void setParent(DesignerNode parent, bool flag) {
			base.setParent(parent, flag);
			if(flag) {
				this.setParent(this, true, _firstOperand);
				this.setParent(this, true, _secondOperand);
			}
		}

		public bool hasAsSecondOperand(DesignerOperand operand) {
			return _secondOperand == operand;
		}

		public override bool isNumber() {
			return false;
		}

		public override bool isExpression() {
			return true;
		}

		public override NSString key() {
			return NSObject.ns("Expression");
		}

		public override NSString objectValueUsing(DesignerUnitsManager unitsManager) {
			return this.stringValue();
		}

		/// <summary>
		/// The children are always the first operand, the operator and the second operand, in that
		/// order; any index above 1 returns the second operand.
		/// </summary>
		public override int numberOfChildrenInView(IDesignerRenderingProtocol view) {
			return 3;
		}

	    public override NSObject childAtIndex(int index, IDesignerRenderingProtocol view)
	    {
	        switch (index)
	        {
	            case 0:
	                return _firstOperand;
	            case 1:
	                return _operator;
	            default:
	                return _secondOperand;
	        }
	    }

	    public override bool isAuthored() {
			// The expression counts as authored if either operand is; a missing operand counts as
			// not authored.
			bool a = _firstOperand ? _firstOperand.isAuthored() : false;
			bool b = _secondOperand ? _secondOperand.isAuthored() : false;
			return a ? true : b;
		}

		/// <summary>
		/// An expression without an operator evaluates to 0.0; this form passes no contextual
		/// operand.
		/// </summary>
		public override double doubleValue() {
			return _operator ? _operator.applyToOperand(_firstOperand, _secondOperand, null) : 0.0;
		}

		public override double evaluateUsing(DesignerOperand contextualOperand) {
			return _operator ? _operator.applyToOperand(_firstOperand, _secondOperand, contextualOperand) : 0.0;
		}

		public override bool setDoubleValue(double doubleValue)
		{
		    // Reverse parsing needs both a number to solve for and an unlocked value; otherwise
		    // the value is refused.
		    if(this.canBeReverseParsed())
				return _numberToBeSolvedFor.solveFor(doubleValue);
			return false;
		}

		public override bool canBeReverseParsed() {
			return _numberToBeSolvedFor != null && (!this.valueIsLocked());
		}

		/// <summary>
		/// from is the operand, this one or a child, whose value is wanted; the returned value is
		/// what that operand must hold for the expression to produce doubleValue.
		/// </summary>
		public double solveFor(double doubleValue, DesignerOperand from) {
		    bool a = _operator.isInverting();

		    // An enclosing expression first turns the target into the value this expression must
		    // produce, so inversion runs from the outermost expression inward; _parent must not be
		    // null here.
		    if (_parent.isExpression())
				doubleValue = ((DesignerExpression) _parent).solveFor(doubleValue, this);
			// The known value is the operand that is not from, and a missing operand counts as
			// 0.0.
			double operandDoubleValue = (from == _firstOperand) ? _secondOperand ? _secondOperand.doubleValue() : 0.0 : _firstOperand ? _firstOperand.doubleValue() : 0.0;
			// For an inverting operator where the unknown is the second operand, the operator
			// itself gives it: in 10 - x the unknown is the known value minus the result, and in
			// 10 / x the known value divided by the result.
			if(from != _firstOperand && a) {
				doubleValue = DesignerOperator.applyOperator(_operator.operator_(), operandDoubleValue, doubleValue);
			}
			else {
				doubleValue = _operator.applyInvertedToValue(doubleValue, operandDoubleValue);
			}
			return doubleValue;
		}

		public void setNumberToBeSolvedFor(DesignerNumber number) {
			_numberToBeSolvedFor = number;
		}

		/// <summary>
		/// Matching uses the exact class, so subclasses of DesignerNumber are not picked. A nested
		/// expression is searched recursively, and its result is stored here even when it is null.
		/// </summary>
		public DesignerNumber determineIfOperandIsNumberToBeSolvedFor(DesignerOperand operand) {
			DesignerNumber designerNumber = null;
			if(operand != null && operand.isMemberOfClass(typeof(DesignerNumber)))
				designerNumber = (DesignerNumber) operand;
			else if(operand != null && operand.isMemberOfClass(typeof(DesignerExpression)))
				designerNumber = ((DesignerExpression) operand).scanForAndSetNumberToBeSolvedFor();
			else
				return null;
			this.setNumberToBeSolvedFor(designerNumber);
			return designerNumber;
		}

		public DesignerNumber scanForAndSetNumberToBeSolvedFor() {
            // In a + b where both are numbers, b is chosen because the second operand is tried
            // first.
            DesignerNumber designerNumber = this.determineIfOperandIsNumberToBeSolvedFor(_secondOperand);
			if(designerNumber)
				return designerNumber;
			return this.determineIfOperandIsNumberToBeSolvedFor(_firstOperand);
		}

		public override int newAxisFromOrientation(char orientation, bool clockwise) {
			// A result of -1 from the first operand means it has no axis, so the second operand is
			// asked instead.
			int axis = _firstOperand.newAxisFromOrientation(orientation, clockwise);
			if(axis == -1)
				return _secondOperand.newAxisFromOrientation(orientation, clockwise);
			else
				return axis;
		}

		/// <summary>
		/// Only the first operand receives invertAdditionOperation; the second always gets false.
		/// The additive operator of this node is inverted in place.
		/// </summary>
		public override DesignerOperand swapAttributes(bool swapAttributes, int axis, bool invertAdditionOperation) {
			DesignerOperator op = operator_();
			if(_firstOperand != null)
				this.setFirstOperand(_firstOperand.swapAttributes(swapAttributes, axis, invertAdditionOperation));
			if(_secondOperand != null)
				this.setSecondOperand(_secondOperand.swapAttributes(swapAttributes, axis, false));
			if(invertAdditionOperation && op.isAdditive())
				op.invert();
			return this;
		}

		public override void getReferencedAttributes(NSMutableDictionary referencedAttributes) {
			if(_firstOperand)
				_firstOperand.getReferencedAttributes(referencedAttributes);
			if(_secondOperand)
				_secondOperand.getReferencedAttributes(referencedAttributes);
		}

		public override bool isUnresolved() {
		    // The expression is unresolved unless both operands exist and neither is unresolved.
		    if (_firstOperand != null && _secondOperand != null && !_firstOperand.isUnresolved())
		        return _secondOperand.isUnresolved();
		    return true;
		}

	}
}
