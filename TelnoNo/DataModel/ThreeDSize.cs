/*
 * Keeps an object's width, depth and height as three attributes at indices 0, 1 and 2, with typed
 * accessors and a fixed list of names. Rotating about an axis swaps the two attributes across it:
 * width and depth for T/U, depth and height for R/L, width and height for F/B. Lock levels are
 * always swapped. Parse trees, search order and expression form are swapped only when smart
 * attributes are involved, followed by unparse, reparse and evaluate; rotateExpressionsAroundAxis
 * swaps the expression strings instead. DesignerConstants reuses all of this under other names and
 * another attribute type.
 */
using System;
using NextStep;

namespace TelnoNo.DataModel
{
    public class ThreeDSize : DesignerAttributeVector
    {
        private static Vector _names;
        /// <summary>
        /// Built on the first call and shared from then on; its index order must match the
        /// accessors below.
        /// </summary>
        public static Vector names()
        {
            if (_names == null)
            {
                _names = (Vector) Vector.vectorWithCapacity(3);
                _names.setObject(NSObject.ns("Width"),0);
                _names.setObject(NSObject.ns("Depth"),1);
                _names.setObject(NSObject.ns("Height"),2);
            }
            return _names;
        }
        public NSObject initWithWidth(double width, double depth, double height, int identifier,
                  char expressionForm)
        {
            // Fetched through class_call with a selector; a direct call here would always bind to
            // ThreeDSize.names, because DesignerConstants hides names with new rather than
            // overriding it.
            Vector names = (Vector) class_call(new SEL("names"));

            // The same list serves both name arguments; the values are then set in width, depth,
            // height order.
            initWithNames(names, names, identifier, expressionForm);
            setValue(width, 0);
            setValue(depth, 1);
            setValue(height, 2);
            return this;
        }
        public override DesignerAttributeVector initWithIdentifier(int identifier, 
	                 char expressionForm)
        {
            // Create with default sizes
            return (DesignerAttributeVector) initWithWidth(0.0, 0.0, 0.0, identifier,
                                         expressionForm);
        }
        public void setWidth(double width)
        {((DesignerAttribute) objectAtIndex(0)).setDoubleValue(width);}

        public void setDepth(double depth)
        {((DesignerAttribute) objectAtIndex(1)).setDoubleValue(depth);}

        public void setHeight(double height)
        {((DesignerAttribute) objectAtIndex(2)).setDoubleValue(height);}

        public override double width()
        {return ((DesignerAttribute) objectAtIndex(0)).doubleValue();}

        public override double depth()
        {return ((DesignerAttribute) objectAtIndex(1)).doubleValue();}

        public override double height()
        {return ((DesignerAttribute) objectAtIndex(2)).doubleValue();}

        /// <summary>
        /// Gives the same count in every view, matching the three attributes.
        /// </summary>
        public override int numberOfChildrenInView(IDesignerRenderingProtocol view)
        {return 3;} //If self is a selected object we want Interface Builder

        public override NSObject childAtIndex(int index, IDesignerRenderingProtocol view)
        {
            return objectAtIndex(index);
        } //to know about the width,

        //depth, & height as children.
        public void rotateLockLevelsBetweenAxisA(int a, int b)
        {
            // a's levels are saved first because a is overwritten before b receives them; the swap
            // is symmetric, so (0, 1) and (1, 0) end the same.
            int aExpressionLockLevel = ((DesignerAttribute) objectAtIndex(a)).expressionLockLevel();
            int aValueLockLevel = ((DesignerAttribute) objectAtIndex(a)).valueLockLevel();

            ((DesignerAttribute) objectAtIndex(a)).setValueLockLevel(((DesignerAttribute) objectAtIndex(b)).valueLockLevel());
            ((DesignerAttribute) objectAtIndex(b)).setValueLockLevel(aValueLockLevel);
            ((DesignerAttribute) objectAtIndex(a)).setExpressionLockLevel(((DesignerAttribute) objectAtIndex(b)).expressionLockLevel());
            ((DesignerAttribute) objectAtIndex(b)).setExpressionLockLevel(aExpressionLockLevel);
        }
        public void rotateLockLevelsInView(IDesignerRenderingProtocol view, char orientation, bool clockwise)
        {
            // Any orientation outside the six listed cases swaps nothing.
            if (((orientation == 'T') && (clockwise)) || (orientation == 'U') && (!(clockwise))) //Rotate around U Axis
            {
                rotateLockLevelsBetweenAxisA(0, 1);
            }
            else if ((orientation == 'T') && (!(clockwise)) || ((orientation == 'U') && (clockwise))) //Rotate around U Axis
            {
                rotateLockLevelsBetweenAxisA(1, 0);
            }
            else if ((orientation == 'R') && (clockwise) || ((orientation == 'L') && (!(clockwise)))) //Rotate around L axis
            {
                rotateLockLevelsBetweenAxisA(1, 2);
            }
            else if ((orientation == 'R') && (!(clockwise)) || ((orientation == 'L') && (clockwise))) //Rotate around L axis
            {
                rotateLockLevelsBetweenAxisA(2, 1);
            }
            else if ((orientation == 'F') && (clockwise) || ((orientation == 'B') && (!(clockwise))))
            {
                rotateLockLevelsBetweenAxisA(0, 2);
            }
            else if ((orientation == 'F') && (!(clockwise)) || ((orientation == 'B') && (clockwise)))
            {
                rotateLockLevelsBetweenAxisA(2, 0);
            }
        }
        public void rotateExpressionsBetweenAxisA(int a, int b)
        {
            DesignerAttribute wAttr = (DesignerAttribute) objectAtIndex(a);
            DesignerAttribute dAttr = (DesignerAttribute) objectAtIndex(b);
            // The copy of a's expression is taken before a is overwritten. The one-time override
            // lets each setExpression through even when that attribute's expression is locked, and
            // prepareToParse follows each new expression.
            NSString aString = (NSString) ((NSObject) wAttr.expression()).copy();

            wAttr.setOneTimeOverrideOfExpressionLock(true);
            wAttr.setExpression((NSString) ((NSObject) dAttr.expression()).copy());
            wAttr.prepareToParse(73);
            dAttr.setOneTimeOverrideOfExpressionLock(true);
            dAttr.setExpression(aString);
            dAttr.prepareToParse(73);
        }
        public void rotateExpressionsAroundAxis(char orientation)
        {
            // Only 'T', 'R' and 'F' are accepted; any other character, including 'U', 'L' and 'B',
            // throws, unlike the rotate methods that also take the opposite faces.
            switch (orientation)
            {
                case 'T':
                    rotateExpressionsBetweenAxisA(0, 1);
                    break;
                case 'R':
                    rotateExpressionsBetweenAxisA(1, 2);
                    break;
                case 'F':
                    rotateExpressionsBetweenAxisA(0, 2);
                    break;
                default:
                    throw new Exception("bad orientation value passed in");
            }
        }
        public void rotateParseTreesBetweenAxisA(int a, int b)
        {
            DesignerAttribute wAttr = (DesignerAttribute) objectAtIndex(a);
            DesignerAttribute dAttr = (DesignerAttribute) objectAtIndex(b);
            // a's three values are saved before being overwritten, then wAttr is pointed at b so
            // the saved values land there.
            DesignerOperand parseTree = wAttr.parseTree();
            bool searchesObjectFirst = wAttr.searchesObjectFirst();
            char expressionForm = wAttr.expressionForm();

            wAttr.setParseTree(dAttr.parseTree(), false);
            wAttr.setAttributeSearchesObjectFirst(dAttr.searchesObjectFirst());
            wAttr.setExpressionForm(dAttr.expressionForm());
            wAttr.prepareToParse(73);
            wAttr = dAttr;
            wAttr.setParseTree(parseTree, false);
            wAttr.setAttributeSearchesObjectFirst(searchesObjectFirst);
            wAttr.setExpressionForm(expressionForm);
            wAttr.prepareToParse(73);
        }
        public void rotateParseTreesInView(IDesignerRenderingProtocol view, char orientation, bool clockwise)
        {
            if (((orientation == 'T') && (clockwise)) || (orientation == 'U') && (!(clockwise))) //Rotate around U Axis
            {
                rotateParseTreesBetweenAxisA(0, 1);
            }
            else if (((orientation == 'T') && (!(clockwise))) || ((orientation == 'U') && (clockwise))) //Rotate around U Axis
            {
                rotateParseTreesBetweenAxisA(1, 0);
            }
            else if (((orientation == 'R') && (clockwise)) || ((orientation == 'L') && (!(clockwise)))) //Rotate around L axis
            {
                rotateParseTreesBetweenAxisA(1, 2);
            }
            else if (((orientation == 'R') && (!(clockwise))) || ((orientation == 'L') && (clockwise))) //Rotate around L axis
            {
                rotateParseTreesBetweenAxisA(2, 1);
            }
            else if (((orientation == 'F') && (clockwise)) || ((orientation == 'B') && (!(clockwise))))
            {
                rotateParseTreesBetweenAxisA(0, 2);
            }
            else if (((orientation == 'F') && (!(clockwise))) || ((orientation == 'B') && (clockwise)))
            {
                rotateParseTreesBetweenAxisA(2, 0);
            }
        }
        public void rotateParseTreesInView(IDesignerRenderingProtocol view, char orientation, bool clockwise, bool containsSmartAttributes)
        {
            // Only with smart attributes are the parse trees swapped, unparsed with the document's
            // units manager (skipped without a document), reparsed and evaluated; the lock levels
            // are swapped in every case.
            if (containsSmartAttributes == true)
            {
                rotateParseTreesInView(view, orientation, clockwise);
                if (document() != null)
                    unparse(document().unitsManager());
                reparse();
                evaluate();
            }
            rotateLockLevelsInView(view,orientation,clockwise);
        }

        public override string ToString()
        {
            // Height comes first: width 2, depth 3 and height 4 print as "[height: 4 width: 2
            // depth: 3]".
            return string.Format("[height: {0} width: {1} depth: {2}]", height(), width(), depth());
            
        }
    }
	/// <summary>
	/// Holds the same three dimensions under the FixedWidth, FixedDepth and FixedHeight names, and
	/// every attribute made through newAttribute is a DesignerPseudoConstant.
	/// </summary>
	public class DesignerConstants : ThreeDSize
	{		
        protected static Vector names_ = null;
        public static new Vector names()
        {
            if (names_ == null)
            {
                names_ = (Vector)Vector.vectorWithCapacity(3).retain();
                names_.setObject(NSObject.ns("FixedWidth"), 0);
                names_.setObject(NSObject.ns("FixedDepth"), 1);
                names_.setObject(NSObject.ns("FixedHeight"), 2);
            }
            return names_;
        }

        public override DesignerAttribute newAttribute()
        {
            return new DesignerPseudoConstant();
        }
	}
}
