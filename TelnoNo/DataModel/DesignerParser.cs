/*
 * Turns an attribute's expression text into an operand tree of numbers, attribute references and
 * binary expressions, folds its all-number parts into single numbers, and reshapes the result to
 * fit the attribute's chosen expression form. applyParserTo drives the sequence: setupForParsing
 * loads the text and rewinds the cursor, parseExpression descends through parseOperand,
 * parseAttribute and the numeric readers, simplify folds constants, and morph picks a form and may
 * rebuild the tree. All readers share one cursor (_index against _count) over _expression, plus
 * the last looked-at character in _character, so each reader starts where the previous one
 * stopped. Parse problems are mostly recorded through the attribute's setError rather than thrown.
 * The parser is set up with initWithGraphic, whose graphic is the starting point for attribute
 * name lookups.
 */
using System;
using NextStep;
using NextStep.Definitions;
namespace TelnoNo.DataModel {
    public class DesignerParser : NextStep.NSObject {
#region Instance Variables
        protected DesignerGraphic _graphic;			/* container for dependent attribute (proper to attribute, not necessarily the actual parent or the parent referenced in the expression) */
        protected DesignerAttribute _attribute;		/* parsed attribute */
        protected NSMutableDictionary _oldAffectors;		/* auxiliary dictionary for qualifying original affectors */
        protected NSMutableDictionary _newAffectors;		/* auxiliary dictionary for determining new affectors */
        protected NSMutableString _expression;			/* expression string to be parsed */
        /// <summary>
        /// Last character returned by peekAtNextCharacter or readNextCharacter; several readers
        /// test this field instead of peeking again, so a peek must refresh it before such a test.
        /// </summary>
        protected char _character;				/* helper variables */
        /// <summary>
        /// Set by parseAttribute when a name resolves to the attribute being parsed; reset to false
        /// in setupForParsing.
        /// </summary>
        protected bool _selfReferential;			/* Detect attribute self-reference error  */
        /// <summary>
        /// Passed to every attributeForName lookup in resolveAttribute.
        /// </summary>
        protected int _parserAxisForAttribute;			/* upper level container's axis of dependency given its current orientation */
        /// <summary>
        /// Cursor into _expression: index of the next unread character, rewound to 0 in
        /// setupForParsing.
        /// </summary>
        protected int _index;
        /// <summary>
        /// Length of _expression captured in setupForParsing; withinExpression compares the cursor
        /// against it.
        /// </summary>
        protected int _count;
        private static NSCharacterSet _operatorsCharacterSet;
        private static NSCharacterSet _numericalCharacterSet;
        private static NSCharacterSet _illegalCharacterSet;
        /// <summary>
        /// Units scanning stops at any character in this set, so a units word is a run of
        /// characters that are not whitespace, operators, digits, '.', illegal characters or
        /// parentheses.
        /// </summary>
        private static NSMutableCharacterSet _notUnitsCharacterSet;
#endregion
#region Constructor
        /// <summary>
        /// Builds the shared character sets once for all parser instances; the static field
        /// callInitialize triggers it, and each set is retained so it lives as long as the class.
        /// </summary>
        private static object initialize() {
            _operatorsCharacterSet = NSCharacterSet.characterSetWithCharactersInString(new NSString("*+-/")).retain() as NSCharacterSet;
            _numericalCharacterSet = NSCharacterSet.characterSetWithCharactersInString(new NSString("1234567890.")).retain() as NSCharacterSet;
            _illegalCharacterSet = NSCharacterSet.characterSetWithCharactersInString(new NSString("~`!@#$%^&_={}[]<>:;,?")).retain() as NSCharacterSet;
            _notUnitsCharacterSet = (new NSMutableCharacterSet().init()).retain() as NSMutableCharacterSet;
            _notUnitsCharacterSet.formUnionWithCharacterSet(NSCharacterSet.whitespaceCharacterSet());
            _notUnitsCharacterSet.formUnionWithCharacterSet(_operatorsCharacterSet);
            _notUnitsCharacterSet.formUnionWithCharacterSet(_numericalCharacterSet);
            _notUnitsCharacterSet.formUnionWithCharacterSet(_illegalCharacterSet);
            _notUnitsCharacterSet.addCharactersInString(new NSString("()"));
            return true;
        }
        /// <summary>
        /// Exposes the illegal characters to other code; inside the parser they are tested only as
        /// part of the units stop set.
        /// </summary>
        public static NSCharacterSet illegalCharacterSet() { return _illegalCharacterSet; }
        /// <summary>
        /// Stores the graphic only when base init succeeds, and returns the parser either way.
        /// </summary>
        public NSObject initWithGraphic(DesignerGraphic graphic) {
            if (base.init()) _graphic = graphic;
            return this;
        }
        /// <summary>
        /// Releases the graphic, attribute and expression references held by the parser; dealloc
        /// calls it before the base class tears down.
        /// </summary>
        public void clearParser() {
            conditionalRelease(_graphic);
            conditionalRelease(_attribute);
            conditionalRelease(_expression);
        }
        public override void dealloc() {
            clearParser();
            base.dealloc();
        }
        /// <summary>
        /// Prepares the shared state for one parse and must run before any reader, since all of
        /// them index _expression with _index and _count. It copies the expression into a mutable
        /// buffer, rewinds the cursor, clears the self-reference flag and the attribute's error,
        /// and fixes the lookup axis.
        /// </summary>
        public void setupForParsing(DesignerAttribute attribute) {
            _attribute = attribute;
            _expression = attribute.expression().mutableCopy();
            // With a null or empty expression the attribute's string value stands in: under a
            // positive lock level it is used as is, otherwise it is first written back as the
            // attribute's expression and then copied.
            if (_expression == null || _expression.length() == 0) {
                // The as-cast yields null when the string value is not an NSMutableString; _count
                // then becomes 0 and parsing yields no tree.
                if (attribute.expressionLockLevel() > 0) _expression = attribute.stringValue() as NSMutableString;
                else {
                    attribute.setExpression(attribute.stringValue());
                    _expression = attribute.expression().mutableCopy();
                }
            }
            _index = 0;
            _selfReferential = false;
            _count = _expression != null ? _expression.length() : 0;
            // Without a parent graphic the axis keeps whatever value this parser held before.
            if (_attribute.parentGraphic() != null) _parserAxisForAttribute = _attribute.parentGraphic().parserAxisForAttribute(_attribute);
            // applyParserTo later compares the error with this empty value to tell whether any
            // reader reported a problem.
            _attribute.setError(Constants_DI.EmptyString);
        }
        /// <summary>
        /// The cursor primitives below do no bounds checks of their own; callers test
        /// withinExpression before peeking or reading.
        /// </summary>
        public bool withinExpression() { return _index < _count; }
        /// <summary>
        /// Returns the cursor position before the advance, which callers use as the start index of
        /// the token they are consuming.
        /// </summary>
        public int skipNextCharacter() { return _index ++; }
        /// <summary>
        /// Peek and read both store the character in _character; peek leaves the cursor in place,
        /// while read moves past the character.
        /// </summary>
        public char peekAtNextCharacter() { return _character = _expression.characterAtIndex((uint) _index); }
        public char readNextCharacter() { return _character = _expression.characterAtIndex((uint) _index ++); }

        /// <summary>
        /// Stops on the first non-whitespace character, with _character holding it; at the end of
        /// the text _character keeps its previous value.
        /// </summary>
        public void skipWhitespace() { while (withinExpression()) if (!NSCharacterSet.whitespaceCharacterSet().characterIsMember(peekAtNextCharacter())) return; else skipNextCharacter(); }
        /// <summary>
        /// Looks the name up in container and, when it is missing, in each enclosing
        /// DesignerGraphic in turn. The climb stops at a container that is not a graphic, has no
        /// parent, is its own parent, or has a parent that is not a DesignerGraphic. For example, a
        /// name missing from a nested graphic but present on its enclosing graphic resolves to the
        /// enclosing graphic's attribute. When no level has the name, it records an
        /// unknown-attribute error and returns null.
        /// </summary>
        public DesignerAttribute resolveAttribute(NSString name, DesignerGraphic container) {
            DesignerAttribute attribute = null;
            while (container.isGraphic() && (attribute = container.attributeForName(name, _parserAxisForAttribute)) == null) {
                DesignerNode parent = container.parent();
                if (parent != null && parent != container && parent.isKindOfClass(typeof(DesignerGraphic))) container = (DesignerGraphic) parent;
                else break;
            }
            if (attribute == null) {
                _attribute.setError(Constants_DI.DesignerParserUnknownAttributeError);
                return null;
            } else return attribute;
        }
        /// <summary>
        /// Applies only when the attribute belongs to a graphic other than the parser's. If the
        /// attribute's own key does not occur in the expression, it resolves that key from the
        /// parser's graphic; otherwise it returns null. The key is searched with option 1, which is
        /// case-insensitive search in Foundation, and a location of int.MaxValue means it was not
        /// found.
        /// </summary>
        public DesignerOperand accountForImplicitAffector() {
            if (_attribute.parentGraphic() != _graphic) {
                NSString name = _attribute.key();
                if (_expression.rangeOfString(name, (uint) 1).location == int.MaxValue) return resolveAttribute(name, _graphic);
            }
            return null;
        }
        /// <summary>
        /// Reads a name made of one letter followed by letters or digits; parseOperand calls it
        /// only after peeking a letter. The index key is looked up from the attribute's actual
        /// parent instead of the parser's graphic. A name that resolves to the attribute being
        /// parsed is still returned, but it records a self-reference error and sets
        /// _selfReferential.
        /// </summary>
        public DesignerOperand parseAttribute() {
            DesignerGraphic container = _graphic;
            // skipNextCharacter consumes the first letter unconditionally and returns its position
            // as the start of the name.
            DesignerAttribute attribute; NSString name; int start = skipNextCharacter();
            while (withinExpression() && NSCharacterSet.alphanumericCharacterSet().characterIsMember(peekAtNextCharacter())) skipNextCharacter();
            // In "abc2+3", for example, the name is "abc2" and the cursor is left on '+'.
            name = _expression.substringWithRange(Methods_NS.NSMakeRange(start, _index - start));
            if (name.caseInsensitiveCompare(Constants_DI.DesignerIndexKey) == 0) container = (DesignerGraphic) _attribute.actualParent();
            attribute = resolveAttribute(name, container);
            if (_attribute == attribute) {
                _attribute.setError(Constants_DI.DesignerParserAttributeSelfReferenceError);
                _selfReferential = true;
            }
            return attribute;
        }
        /// <summary>
        /// Consumes the current character unconditionally, then every following digit or '.', and
        /// converts the run with NSString.doubleValue. "12.5mm" yields 12.5 and leaves the cursor
        /// on 'm'.
        /// </summary>
        public DesignerNumber parseNumber() {
            int start = skipNextCharacter();
            while (withinExpression()) if (_numericalCharacterSet.characterIsMember(peekAtNextCharacter())) skipNextCharacter(); else break;
            NSString original = _expression.substringWithRange(Methods_NS.NSMakeRange(start, _index - start));

            return DesignerNumber.numberWithDouble(original.doubleValue());
        }
		/// <summary>
		/// Applies the measurement units that follow an operand to it (e.g. a value given in mm).
		/// </summary>
        public DesignerOperand parseUnitsAndApplyTo(DesignerOperand a) {
            // Gathers the run of characters outside the stop set, starting at the cursor, as a
            // units word; an empty run leaves the operand untouched.
            int index = _index;
            while (withinExpression() && !_notUnitsCharacterSet.characterIsMember(peekAtNextCharacter())) skipNextCharacter();
            if (_index != index) {
                NSString units = _expression.substringWithRange(Methods_NS.NSMakeRange(index, _index - index));
	               // Abbreviated names are tried first, then full names. -1 from both lookups
	               // means unknown units, which records an error and returns the operand
	               // unchanged.
	               double multiplier = DesignerUnitsManager.valueOfAbbreviatedMeasurementUnits(units);
                if (multiplier == -1) multiplier = DesignerUnitsManager.valueOfMeasurementUnits(units);
                if (multiplier == -1) _attribute.setError(Constants_DI.DesignerParserUnknownUnitsError);
                else if (a.isMemberOfClass(typeof(DesignerNumber))) {
                    a.setDoubleValue(a.doubleValue() * multiplier);
                    a.setShowsUnits(true);
                } else {
                    DesignerOperand number = DesignerNumber.numberWithDouble(multiplier);
                    number = DesignerExpression.expressionWithOperand(a, '*', number);
                    a.release();
                    return number;
                }
            }
            return a;
        }
        /// <summary>
        /// Consumes one character, whatever it is. Only when that character is '/' does it read a
        /// denominator, divide a in place and release the denominator; with a at 3 and "/4"
        /// following, a becomes 0.75.
        /// </summary>
        public void parseRestOfFractionAndApplyTo(DesignerNumber a) {
            if (readNextCharacter() == '/') {
                skipWhitespace();
                DesignerNumber number = parseNumber();
                a.setDoubleValue(a.doubleValue() / number.doubleValue());
                number.release();
                skipWhitespace();
            }
        }
        /// <summary>
        /// Reads a number, then either a fraction ("3/4" gives 0.75) or a mixed number whose parts
        /// are added ("1 1/2" gives 1 + 0.5 = 1.5), then optional units. A literal number followed,
        /// whitespace aside, by '/' is always read here as a fraction and never left as a '/'
        /// operator for parseExpression.
        /// </summary>
        public DesignerOperand parseNumericalOperand() {
            DesignerNumber number = parseNumber();
            skipWhitespace();
            if (withinExpression()) {
	               if (peekAtNextCharacter() == '/') parseRestOfFractionAndApplyTo(number);
                else if (_numericalCharacterSet.characterIsMember(_character)) {
                    DesignerNumber number2 = parseNumber();
                    skipWhitespace();
	                   parseRestOfFractionAndApplyTo(number2);
                    number.setDoubleValue(number.doubleValue() + number2.doubleValue());
                    number2.release();
                }
                // Stops without reading units when the text ends or another number follows,
                // leaving that number for parseCompoundNumericalOperand.
                if (!withinExpression() || _numericalCharacterSet.characterIsMember(peekAtNextCharacter())) return number;
	               return parseUnitsAndApplyTo(number);
            }
            return number;
        }
		/// <summary>
		/// With-in expression and if _character is a valid number, find what number is associated with this number.
		/// </summary>
        public DesignerOperand parseCompoundNumericalOperand() {
            DesignerOperand operand = parseNumericalOperand ();
	           skipWhitespace ();
	           while (withinExpression() && _numericalCharacterSet.characterIsMember (_character)) {
                operand.setDoubleValue(operand.doubleValue() + parseNumericalOperand ().doubleValue());
            }
            return operand;
        }
		/// <summary>
		///This is a recursive function (calls parseExpression) that forms an operand1?-?operand2, determines what operand1 and operand2 can be.
		/// </summary>
		/// <returns>The operand.</returns>
        public DesignerOperand parseOperand() {
            bool negative = false;
            DesignerOperand operand = null;

            skipWhitespace();

            // if operand is preceded by one or more minuses, the sign is flipped
            while (withinExpression()) {
                if (peekAtNextCharacter() == '-') {
                    // Each minus toggles the flag, so "--x" is positive and "---x" negative.
                    // parseExpression consumes a binary minus before this runs, so "3 - -2"
                    // arrives here with one minus.
                    negative = negative ? false : true;
                    skipNextCharacter();
                    skipWhitespace();
                    continue;
                }

                // _character was set by the peek above, so the branches below classify that
                // character without reading it.
                if (NSCharacterSet.letterCharacterSet ().characterIsMember (_character)) {
                    operand = parseAttribute ();
                    break;
                } else if (_numericalCharacterSet.characterIsMember (_character)) {
                    operand = parseCompoundNumericalOperand ();
                    break;
                }
                else if (_operatorsCharacterSet.characterIsMember (_character)) {
                    // An operator here means the operand is missing, as in the text "*3"; the null
                    // result is passed on to the caller.
                    break;
                }
                else if (_character == '(') {
                    skipNextCharacter ();
                    operand = parseExpression ();
                    // Empty parentheses "()" give an empty expression, so there is still an object
                    // to mark as parenthesised.
                    if (operand == null)
                        operand = new DesignerExpression();
                    // The parenthesis flag keeps unravel from regrouping this subexpression, so
                    // "(a+b)*c" stays grouped.
                    operand.setHasParentheses (true);
                    skipWhitespace ();
                    // An exception from this peek, such as when the text ends right after the
                    // subexpression, is rethrown as IgnoreSpecialException. Any other character
                    // records a missing-parenthesis error and leaves the cursor on it.
                    try{
                        if (peekAtNextCharacter () != ')') {
                            _attribute.setError (Constants_DI.DesignerParserMissingParenthesisError);
                            break;
                        }
                    }
                    catch(Exception){
                        throw new IgnoreSpecialException("DesignerParser.peekAtNextCharacter index is out of bounds.  Same thing happens on the Mac and the error bubbles up the stack and is ignored.");
                    }
                    skipNextCharacter ();
                    skipWhitespace ();
                    break;
                }
                else {
                    _attribute.setError (Constants_DI.DesignerParserUnknownCharacterError);
                    break;
                }
            }
            // The sign is applied as a flag on the operand rather than by changing its value; a
            // minus with no operand after it is dropped.
            if (negative && operand != null) operand.setIsNegative (true);
            return operand;
        }
        public DesignerOperand combine(DesignerOperand a, char op, DesignerOperand b) {
            return DesignerExpression.expressionWithOperand (a, op, b);
        }
		/// <summary>
		/// When an operand is a number, tries to combine the number with all numbers around it.  This is only called from one place which is parseExpression.
		/// </summary>
        public DesignerOperand simplify(DesignerOperand c) {
            if (c != null && c.isExpression()) {
                DesignerExpression original = c as DesignerExpression;
                DesignerOperand a = simplify(original.firstOperand());
                DesignerOperand b = simplify(original.secondOperand());
                char op = original.operator_() != null ? original.operator_().operator_() : '\0';
                Type number = typeof(DesignerNumber);
		               // A missing or zero divisor records an error instead of folding; the code
		               // then falls through to release b and the node, and returns the first
		               // operand alone.
		               if (op == '/' && (b == null || b.isZero())) _attribute.setError(Constants_DI.DesignerParserDivisionByZeroError);
                else {
                    if ((a != null && !a.isMemberOfClass(number)) || (b != null && !b.isMemberOfClass(number))) {
                        if (a != original.firstOperand()) original.setFirstOperand(a);
                        if (b != original.secondOperand()) original.setSecondOperand(b);
                        return c;
                    }
		                   // The folded number shows units when either input did.
		                   bool showsUnits = (a != null && a.showsUnits()) || (b != null && b.showsUnits());
		                   double result = DesignerOperator.applyOperator(op, a, b);
                    // When the first operand is missing, the computed value is discarded and null
                    // is returned.
                    if (a != null) {
                        a.setDoubleValue(result);
                        a.setShowsUnits(showsUnits);
                    }
                }
                if (b != null) b.release();
                if (c != null) c.release();
                return a;
            } else return c;
        }
        /// <summary>
        /// Gives '*' and '/' precedence over a preceding unparenthesised '+' or '-'. The
        /// left-to-right tree [a + b] * c is rotated into a + [b * c], reusing both nodes. A
        /// parenthesised left side, or a non-additive one, is returned as is.
        /// </summary>
        public DesignerExpression unravel(DesignerExpression a) {
            DesignerExpression b = a.firstOperand() as DesignerExpression;
            if (b != null && !b.hasParentheses() && b.isExpression() && b.operator_().isAdditive()) {
                DesignerOperand c = b.secondOperand();
                a.setFirstOperand(c);
                b.setSecondOperand(a);
                return b;
            } else return a;
        }
        /// <summary>
        /// Reads operand (operator operand)* left to right. '+' and '-' nest the tree so far as the
        /// left side, while '*' and '/' pass the new node through unravel for precedence. Parsing
        /// stops at the first character after an operand that is not an operator, such as ')', and
        /// leaves the cursor there for the caller.
        /// </summary>
        public DesignerOperand parseExpression() {
            DesignerOperand operand = parseOperand();
            skipWhitespace();
            while (withinExpression() && _operatorsCharacterSet.characterIsMember(peekAtNextCharacter())) {
                char op = _character;
                skipNextCharacter();
                switch (op) {
                    case '+':
                    case '-':
                        operand = DesignerExpression.expressionWithOperand (operand, op, parseOperand ());
                    break;
                    case '*':
                    case '/':
                        operand = unravel ((DesignerExpression)DesignerExpression.expressionWithOperand (operand, op, parseOperand ()));
                    break;
                    default:
                        _attribute.setError (Constants_DI.DesignerParserUnknownOperatorError);
                    break;
                }
                skipWhitespace();
              }
            return operand;
        }
        /// <summary>
        /// Replaces a with its ratio to b; a = 50 and b = 200, for example, give 0.25. An a of zero
        /// becomes 1 instead.
        /// </summary>
        public void downsize(DesignerOperand a, DesignerOperand b) {
            double aValue = a.doubleValue();
            if (a.isZero()) a.setDoubleValue(1); 
	           else {
                aValue = aValue / b.doubleValue();
                a.setDoubleValue(aValue);
            }
        }
		/// <summary>
		/// The attribute has changed units, so it changes the expression for that attribute to incorperate the new units.  For example if changing 100 inches to meters, it changes the expression to 2.54.
		/// </summary>
        public DesignerOperand morphIntoScaledForm(DesignerOperand a) {
            DesignerOperand b = resolveAttribute(_attribute.key(), _graphic);
            if (a.isNumber()) {
                if (b != null) {
                    a.setShowsUnits(false);
                    if (_attribute.isPositional()) {
                        int k = _attribute.identifier() + 3;
                        DesignerAttribute c = _graphic.attributeAtIndex(k, null) as DesignerAttribute;
                        downsize(a, c);
                        a = DesignerExpression.expressionWithOperand (c, '*', a);
                        a.setHasParentheses(true);
                        a = DesignerExpression.expressionWithOperand (b, '+', a);
                    } else if (_attribute.isDimensional()) {
                        downsize(a, b);
                        a = DesignerExpression.expressionWithOperand (b, '*', a);
                    }
                }
            } else {
                Methods_NS.NSLog(new NSString("morphIntoScaledForm not a number"));
            }
            return a;
        }
        /// <summary>
        /// Builds a fresh expression from the graphic's attributes at identifier, identifier + 3
        /// and identifier + 6 (i, j and k here), ignoring the incoming a. Type 0 gives k - i, 1
        /// gives k - j, 2 gives i + j and 3 gives (i + k) / 2. Any other type leaves both indexes
        /// and the operator at 0.
        /// </summary>
        public DesignerOperand morph(DesignerOperand a, int type) {
            int subOperand1 = 0; int subOperand2 = 0; int subOperator = 0;
            int index = _attribute.identifier();
            DesignerOperand operand, operand2;
            if (type == 3) {
                subOperand1 = index; subOperand2 = index + 6; subOperator = (int)'/';
                operand = _graphic.attributeAtIndex(subOperand1, null) as DesignerOperand;
                operand2 = _graphic.attributeAtIndex(subOperand2, null) as DesignerOperand;
                operand = DesignerExpression.expressionWithOperand (operand, '+', operand2);
                operand2 = DesignerNumber.numberWithDouble (2);
                operand.setHasParentheses (true);
            } else {
                switch (type) {
                    case 0: subOperand1 = index + 6; subOperand2 = index; subOperator = (int)'-'; break;
                    case 1: subOperand1 = index + 6; subOperand2 = index + 3; subOperator = (int)'-'; break;
                    case 2: subOperand1 = index; subOperand2 = index + 3; subOperator = (int)'+'; break;
                }
                operand = _graphic.attributeAtIndex(subOperand1, null) as DesignerOperand;
                operand2 = _graphic.attributeAtIndex(subOperand2, null) as DesignerOperand;
            }
            a = DesignerExpression.expressionWithOperand (operand, (char) subOperator, operand2);
            return a;
        }
		/// <summary>
		/// There are 3 different relations you can have with objects, Control Objects, normal, and alterable.  Alterable attributes are constant values that can be modified by other objects.  Alterable attributes are unowned lifted values.  Controled attributes are going to be a complicated relation between a bunch of other objects.  normal isn't anything specail.  This function looks at what is to the right of the equal sign and returns what type of relation it is.   
		/// </summary>
		/// <returns>The expression form.</returns>
        public char analyzeExpressionForm(DesignerOperand a) {
            if (a.isNumber()) return 'v';
            if (!a.isAuthored()) {
                if (!a.isExpression()) {
                    if (a.isAttribute() && _attribute.indexWithinParent() == (a as DesignerAttribute).indexWithinParent()) return 'n';
                } else {
                    DesignerExpression expression = a as DesignerExpression;
                    DesignerOperand first = expression.firstOperand();
                    if (first != null && first.isAttribute()) {
                        DesignerOperand second = expression.secondOperand();
                        DesignerGraphic container = (DesignerGraphic)_attribute.actualParent();
                        DesignerOperator operator_ = expression.operator_();
	                       bool isAdditive = operator_.isAdditive();
                        if (_attribute.indexWithinParent() == (first as DesignerAttribute).indexWithinParent()) {
		                       bool cond = ( !isAdditive && ( second!=null && second.isNumber () ) );
                            if(isAdditive && second!=null && second.isExpression()){
                                expression = second as DesignerExpression;
                                operator_ = expression.operator_();
                                first = expression.firstOperand();
                                second = expression.secondOperand();
			                           cond = (first!=null && !first.isAuthored() && operator_ != null && !operator_.isAdditive() && (second != null && second.isNumber()));
                            }
		                           if (cond) return 's';
                        } else if (container.isEqualTo((NSObject)(first as DesignerAttribute).actualParent()) && second != null && second.isAttribute()) {
                            if (isAdditive && container.isEqualTo((NSObject)(second as DesignerAttribute).actualParent())) return 'd';
                        }
                    }
                }
            }
            return 'c';
        }
		/// <summary>
		/// This looks at the expression to determing what the relation type so far (see analyzeExpressionForm).
		/// </summary>
		/// <returns>The expression form.</returns>
		/// <param name="parseTree">Parse tree.</param>
		/// <param name="analyzedExpressionForm">Analyzed expression form.</param>
        public char chooseExpressionForm(DesignerOperand parseTree, char analyzedExpressionForm) {
            // Starts from the attribute's current form and revisits it only when the preparation
            // state is not 'F'.
            char state = (char) _attribute.parsingPreparationState();
            char result = _attribute.expressionForm();
            if (state != 'F') {
                DesignerGraphic container = (DesignerGraphic) _attribute.actualParent();
                DesignerDocumentData document = container != null ? container.documentData() : null;
                char defaultExpressionForm = _attribute.defaultExpressionForm();
                bool authored = _attribute.isAuthored();
                bool authoredParseTree = parseTree.isAuthored();
                bool isContainedByDocument = false;
                if (container != null && container.parent() != null) isContainedByDocument = container != null ? container.parent().isEqualTo((NSObject)document) : false;
                // && binds tighter than ||. 'v' results either for an unauthored tree under an
                // unauthored attribute directly inside the document, or for an authored attribute
                // whose tree analyzed as 'v'.
                if (isContainedByDocument && !authored && !authoredParseTree || authored && analyzedExpressionForm == 'v') result = 'v';
                else if (state == 'D' || container != null && !container.containsSmartAttributes()) result = defaultExpressionForm;
                else if (!authoredParseTree) {
                    bool differentialControl = defaultExpressionForm == 'd';
                    bool scaled = defaultExpressionForm == 's';
                    if (analyzedExpressionForm == 'n') result = 'n';
                    else if (differentialControl || scaled) {
                        if (parseTree.isExpression()) {
                            switch (analyzedExpressionForm) {
                                case 's': result = defaultExpressionForm; break;
                                case 'd': result = 'd'; break;
                            }
                        }
	                       }
                    else if (analyzedExpressionForm == 'v') result = 'v';
                }
            }
            return result;
        }
		/// <summary>
		/// It's a chameleon.  Changes the attribute parse tree if an attribute is moved around, has a dependancy reassigned, or when units are changed.
		/// </summary>
		/// <param name="parseTree">Parse tree.</param>
        public DesignerOperand morph(DesignerOperand parseTree) {
            char parsingPreparationState = (char)_attribute.parsingPreparationState();
            char analyzedExpressionForm = analyzeExpressionForm(parseTree);
            char result = chooseExpressionForm(parseTree, analyzedExpressionForm);
            bool originalSearchObjectFirst = _attribute.searchesObjectFirst();
            switch (result) {
                case 'c': break;
                case 'd': _attribute.setAttributeSearchesObjectFirst(true); break;
                case 'n': if (_attribute.actualParent().isFollower()) break;
                          _attribute.setAttributeSearchesObjectFirst(false); break;
                default: _attribute.setAttributeSearchesObjectFirst(false); break;
            }
            if (originalSearchObjectFirst != _attribute.searchesObjectFirst()) {
                return _attribute.createParseTree();
            }

            _attribute.setExpressionForm(result);
            // Uses 'I', the same state under which applyParserTo skips morphing.
            _attribute.prepareToParse('I');
            // The forms 'c' and 'v', and any form that matches the analysis, keep the tree as
            // parsed.
            if (analyzedExpressionForm != result) switch (result) {
                case 'n': return _graphic.attributeAtIndex(_attribute.indexWithinParent(), null) as DesignerOperand;
                        case 's': return morphIntoScaledForm(parseTree);
                case 'd': if (_attribute.parentVector() == null) return null;
                          return morph(parseTree, _attribute.parentVector().identifier());
            }
            return parseTree;
        }
		/// <summary>
		/// Parses the attribute's expression into a parse tree and morphs the parse tree into the attribute's expression form.
		/// </summary>
		/// <param name="attribute">Attribute.</param>
        public DesignerOperand applyParserTo(DesignerAttribute attribute) {
            DesignerOperand parseTree = null;
            setupForParsing(attribute);
            parseTree = simplify(parseExpression());
            // A null tree records a malformed-expression error unless a reader already recorded
            // one. Text left after a complete tree, such as the ')' in "3)", records an
            // unknown-operator error. The tree is morphed only when the whole text was consumed
            // and the state is not 'I'.
            if (parseTree == null) {
	               if (attribute.error().isEqualToString(Constants_DI.EmptyString)) attribute.setError(Constants_DI.DesignerParserMalformedExpressionError);
                          } else if (withinExpression()) attribute.setError(Constants_DI.DesignerParserUnknownOperatorError);
                           else if (attribute.parsingPreparationState() != 'I') parseTree = morph(parseTree);
                                                                                                                // A number tree takes the attribute's show-units
                                                                                                                // setting, overriding whatever units flag parsing
                                                                                                                // left on it.
                                                                                                                if (parseTree != null && parseTree.isNumber()) parseTree.setShowsUnits(attribute.showsUnits());
                                                                                                                return parseTree;
                                                                                                            }
        /// <summary>
        /// Runs initialize once when the class is first used; the stored result exists only to
        /// force that call.
        /// </summary>
        private static object callInitialize = initialize();
        static DesignerParser() { } // an explicit class constructor runs initialize() at the class's first use
        /// <summary>
        /// Does no setup; the graphic is supplied through initWithGraphic.
        /// </summary>
        public DesignerParser() {
        }
#endregion
		}}
