/*
 * Holds one numeric leaf of an expression tree. It keeps a double, sign, parentheses and units
 * flags, a lock level, a lazily formatted string cache and the dimensions that display that
 * string. setDoubleValue marks the cache stale; applyFormatter, reached through stringValueUsing
 * or description, rebuilds the string once and then tells each registered dimension that its
 * cached label needs updating. Subclasses override doubleValue, setDoubleValue and key to change
 * how the value is stored and named, while the overrides at the end make an operand answer as a
 * node without children.
 */
using System;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel {
    /// <summary>
    /// Base class for one operand of an expression (generally a DesignerNumber or a
    /// DesignerAttributeReference.)
    /// </summary>
    public class DesignerOperand : DesignerNode {
        protected NSMutableArray _dependentDimensions;
        protected NSMutableString _stringValue;
        protected DesignerAttributeVector _parentVector;
        protected int _valueLockLevel;
        protected double _doubleValue;
        protected __oFlags _oFlags;

        /// <summary>
        /// Prefixes the reason with the owning graphic's name, the operand key and the signed value
        /// to three decimals; actualParent must be a DesignerGraphic.
        /// </summary>
        public virtual void logWithReason(NSString reason) {
            DesignerGraphic graphic = (DesignerGraphic)actualParent();
            reason = NSString.stringWithFormat("{0} {1} {2} v {3:f3}", reason,graphic.name(),key(),doubleValue());
            base.logWithReason(reason);
        }

        public override NSObject init() {
            base.init();
            _oFlags.isNegative = false;
            _oFlags.showsUnitsunsigned = false;
            _oFlags.hasParentheses = false;
            // Starts stale so the first stringValueUsing call builds the string.
            _oFlags.needsFormatting = true;

            _dependentDimensions = NSMutableArray.array();
            _valueLockLevel = 0;
            _parentVector = null;

            return this;
        }


        public override void dealloc() {
            if (_dependentDimensions != null)
                _dependentDimensions.release();
            if (_stringValue != null)
                _stringValue.release();

            base.dealloc();
        }


        public override void copyCommonBitsTo(NSObject newObject) {
            DesignerOperand newOperand;
            newOperand = (DesignerOperand)newObject;
            // The sign flag is copied after the value because DesignerNumber.setDoubleValue
            // rewrites it from the sign of what it receives; _doubleValue holds the raw stored
            // value, not the signed doubleValue.
            newOperand.setDoubleValue(_doubleValue);
            newOperand.setIsNegative(_oFlags.isNegative);
            newOperand.setShowsUnits(_oFlags.showsUnitsunsigned);
            newOperand.setHasParentheses(_oFlags.hasParentheses);
            newOperand.setValueLockLevel(_valueLockLevel);
        }


        public bool isZero() {
            // Tolerance test on the signed value: 3E-11 counts as zero, 1E-10 does not.
            return Math.Abs(doubleValue()) <= 5E-11;
        }


        public void setToZero() {
            setDoubleValue(0);
        }

        public bool isNegative() { return _oFlags.isNegative; }
        public void setIsNegative(bool flag) {_oFlags.isNegative = flag;}

        public bool hasParentheses() { return _oFlags.hasParentheses; }
        public void setHasParentheses(bool flag) {_oFlags.hasParentheses = flag;}

        public bool showsUnits() { return _oFlags.showsUnitsunsigned; }
        public void setShowsUnits(bool flag) {_oFlags.showsUnitsunsigned = flag;}

        public bool valueIsLocked() { return _valueLockLevel > 0; }
        public int valueLockLevel() { return _valueLockLevel; }
        public void setValueLockLevel(int valueLockLevel) { _valueLockLevel = valueLockLevel; }
        /// <summary>
        /// Both overloads move the level by exactly one: true or any non-zero int adds 1, and false
        /// or 0 subtracts 1, so passing 5 still adds only 1. A level of zero or below reads as
        /// unlocked.
        /// </summary>
        public override void incrementValueLockLevel(bool incrementValueLockLevel) { _valueLockLevel += (incrementValueLockLevel) ? 1 : -1; }
        public override void incrementValueLockLevel(int incrementValueLockLevel) { _valueLockLevel += (incrementValueLockLevel != 0) ? 1 : -1; }


        public virtual void getReferencedAttributes(NSMutableDictionary referencedAttributes) {
        }


        public void registerDependentDimension(DesignerDimension dimension) {
            // int.MaxValue marks not found; matching is by identity, so registering the same
            // dimension twice keeps one entry.
            if (_dependentDimensions.indexOfObjectIdenticalTo(dimension) == int.MaxValue)
                _dependentDimensions.addObject(dimension);
        }


        public void unregisterDependentDimension(DesignerDimension dimension) {
            int index = _dependentDimensions.indexOfObjectIdenticalTo(dimension);
            if (index != int.MaxValue)
                _dependentDimensions.removeObjectAtIndex(index);
        }


        public void informDependentsOfFormatChange() {
            int counter = _dependentDimensions.count();
            while(counter-- > 0) {
                DesignerDimension dimension = (DesignerDimension)_dependentDimensions.objectAtIndex(counter);
                dimension.setCachedLabelNeedsUpdating(true);
            }
        }


        public override void setObjectValue(NSString value) {
        }
        /// <summary>
        /// Returns the cached string without formatting, so it reflects the last applyFormatter run
        /// or setStringValue call.
        /// </summary>
        public override NSString objectValue() {return stringValue();}
        public override NSString objectValueUsing(DesignerUnitsManager unitsManager) {return stringValue();}

        public override void setNeedsFormatting(int needsFormatting) { _oFlags.needsFormatting = (needsFormatting != 0); }

        public override NSString description() {
            // Passes no units manager, so the value is written as a plain number.
            return stringValueUsing(null,true); }

        public NSString stringValue() {
            return _stringValue;
        }


        public void setStringValue(NSString stringValue) {
            // The first non-null value gets an owned mutable copy. Later calls reuse that buffer,
            // overwriting it, or setting it to EmptyString when given null. Null with no buffer
            // yet leaves the field null.
            if (!_stringValue) {
                if (stringValue)
                    _stringValue = (NSMutableString)stringValue.mutableCopy().retain();
                } else if (_stringValue != stringValue)
                if (stringValue) {
                _stringValue.setString(stringValue);
                } else if (_stringValue.length() != 0) {
                _stringValue.setString(Constants_NS.EmptyString);
            }
        }


        public override void applyFormatter(DesignerUnitsManager unitsManager) {
            if (_oFlags.needsFormatting) {
                double tmpDoubleValue = doubleValue();
                bool showsUnits = this.showsUnits();
                NSString tmpStringValue = Constants_NS.EmptyString;

                // Clears the flag before formatting, so this work runs once per value change.
                _oFlags.needsFormatting = false;
                // With a units manager and units shown it delegates, passing false and true for
                // the two unit options. Otherwise it prints eight decimals and strips trailing
                // zeros and then a trailing point, e.g. 2.5 becomes 2.50000000 then 2.5, and 3
                // becomes 3.
                if (unitsManager && (showsUnits != false)) {
                    tmpStringValue = unitsManager.format(tmpDoubleValue,!showsUnits,showsUnits);
                }else {
                    tmpStringValue = NSString.stringWithFormat("{0:f8}", tmpDoubleValue);
                    while(tmpStringValue.hasSuffix("0".MakeGSString())) {
                        tmpStringValue = tmpStringValue.substringToIndex(tmpStringValue.length() - 1);
                    }
                    if (tmpStringValue.hasSuffix(".".MakeGSString())) {
                        tmpStringValue = tmpStringValue.substringToIndex(tmpStringValue.length() - 1);
                    }
                }
                setStringValue(tmpStringValue);

                // Dimensions display this string, so their cached labels are marked for
                // rebuilding.
                informDependentsOfFormatChange();
            }
        }

        public virtual NSString stringValueUsing(DesignerUnitsManager unitsManager, bool fullyQualifyNames) {
            applyFormatter(unitsManager);
            return stringValue();
        }

        public virtual DesignerOperand swapAttributes(bool swapAttributes, int axis, bool invertAdditionOperation) {
            return this;
        }

        public DesignerAttributeVector parentVector() { return _parentVector; }
        public void setParentVector(DesignerAttributeVector parentVector) {_parentVector = parentVector;}
        /// <summary>
        /// Base operands carry no axis, so -1 is answered for any orientation.
        /// </summary>
        public virtual int newAxisFromOrientation(char orientation, bool clockwise) {
            return -1;
        }

        public virtual bool setDoubleValue(double doubleValue) {
            if (debug_id == "1stObjectX") {
                Console.WriteLine("");
            }
            if (debug_id == "1stObjectXParseTree") {
                Console.WriteLine("");
            }


            // Marks the cache stale and resets the cached text through setStringValue(null) before
            // storing the new value.
            _oFlags.needsFormatting = true;
            setStringValue(null);
            _doubleValue = doubleValue;
            return true;
        }

        public virtual double doubleValue() {
            return _doubleValue;
        }

        public virtual double evaluateUsing(DesignerOperand contextualOperand) {
            return doubleValue();
        }

        public virtual bool isUnresolved() {
            return false;
        }

        public virtual bool canBeReverseParsed() {
            return false;
        }

        public override DesignerGroup shrinkToFitUpward() {
            return null;
        }

        public override NSString key() {
            return shortClassName(typeof(DesignerOperand));
        }
        /// <summary>
        /// An operand is a leaf: the name, child and attribute queries below answer -1 or the
        /// EmptyString constant, and key and change notifications are ignored.
        /// </summary>
        public override NSString keyForChild(int child) {return Constants_DI.EmptyString;}
        public override void setKey(NSString key) {}
        public override void willChange() {}
        public override void didChange() {}
        public override int numberOfChildrenOfChild(int child, IDesignerRenderingProtocol view) {return -1;}
        public override int numberOfChildrenInView(IDesignerRenderingProtocol view) {return -1;}
        public override int numberOfAttributesInView(IDesignerRenderingProtocol view) {return -1;}
        public override NSObject childAtIndex(int index, int child, IDesignerRenderingProtocol view) {return Constants_DI.EmptyString;}
        public override NSObject childAtIndex(int index, IDesignerRenderingProtocol view) {return Constants_DI.EmptyString;}
        public override NSObject attributeAtIndex(int index, IDesignerRenderingProtocol view) {return Constants_DI.EmptyString;}
    }
}
