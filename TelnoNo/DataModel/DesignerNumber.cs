/*
 * Stores a literal number as a non-negative magnitude plus the inherited sign flag. It can also
 * solve itself so that its enclosing expression reaches a requested value.
 */
using System;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel {
    public class DesignerNumber : DesignerOperand {
        public static DesignerNumber numberWithDouble(double doubleValue) {return (DesignerNumber)new DesignerNumber().initWithDouble(doubleValue);}

        public DesignerNumber initWithDouble(double doubleValue)
        {
           init();
           setDoubleValue(doubleValue);
           return this;
        }

        public override bool canBeReverseParsed()
        {
            return true;
        }
            
        public override bool isNumber() { return true; }

        public override double doubleValue() {
            return isNegative() ? -_doubleValue : _doubleValue;
        }

        public override NSString key()
        {
            return shortClassName(typeof(DesignerNumber));
        }

        /// <summary>
        /// Splits the value into sign and magnitude: -2.5 sets isNegative and stores 2.5, so
        /// doubleValue returns -2.5 again.
        /// </summary>
        public override bool setDoubleValue(double doubleValue) {
             if (doubleValue == 1024) 
             {
                Console.WriteLine("");
             }
            setIsNegative((doubleValue < 0));
            return base.setDoubleValue(Math.Abs(doubleValue));
        }


        /// <summary>
        /// Assumes the parent is a DesignerExpression. A zero second operand under a negative
        /// operator flips that operator. A negative value climbs through enclosing
        /// DesignerExpression parents to the first additive operator; if the path sits on that
        /// operator's second side, the value is negated and the operator inverted, e.g. -3 is
        /// returned as 3. Otherwise the value comes back unchanged.
        /// </summary>
        public double removeUnnecessaryNegativesFrom(double value) {
            DesignerExpression expression = (DesignerExpression) _parent;
            DesignerOperator operator_ = expression.operator_();
            if (value == 0) {
                if (operator_.isNegative() && expression.hasAsSecondOperand(this))
                    operator_.invert();
            }else if (value < 0) {
                DesignerOperand child = this;

                while(true) {
                    if (operator_.isAdditive()) {
                        if (expression.hasAsSecondOperand(child)) {
                            value = -value;
                            operator_.invert();
                        }
                        break;
                    }else if (expression.parent().isMemberOfClass(typeof(DesignerExpression))) {
                        child = expression;
                        expression = (DesignerExpression) child.parent();
                        operator_ = expression.operator_();
                        continue;
                    }
                    break;
                }
            }
            return value;
        }


        /// <summary>
        /// Asks the parent expression which value this operand needs, tidies its sign, then stores
        /// it and returns setDoubleValue's result.
        /// </summary>
        public bool solveFor(double doubleValue) {
            doubleValue = ((DesignerExpression) _parent).solveFor(doubleValue,this);

            doubleValue = removeUnnecessaryNegativesFrom(doubleValue);
            return setDoubleValue(doubleValue);
        }


    }
}
