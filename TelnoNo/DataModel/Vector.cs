/*
 * Keeps an index-addressable list of objects, a three-slot container of named attributes built on
 * that list, a text formatter that completes words while the user types, and a base window
 * controller that reaches its document's services. The list marks empty slots with one shared
 * placeholder object, Dud, and grows whenever a slot past its end is read or written, so reading
 * and writing work together. The attribute vector maps each slot index to a name through two
 * parallel name vectors, which initWithNames must supply before any method that looks names up. It
 * reads and writes attributes through those inherited slot methods and copies, combines and
 * propagates values across the slots. The formatter and the window controller hold their own
 * settings and share no state with the vector classes.
 */
using System;
using System.Runtime.CompilerServices;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    public class Vector : DesignerNode
    {
        /// <summary>
        /// Number of slots the vector has reached: objectAtIndex raises it when it pads, and
        /// removals never lower it, so clearAllExpressions can visit slots that lie past count().
        /// </summary>
        protected int _capacity;
        /// <summary>
        /// One placeholder object shared by every Vector; it fills empty slots, and objectAtIndex
        /// turns it back into null, so callers reading through that method never see it.
        /// </summary>
        protected static NSObject Dud;
        static object callInitialize = initialize();
        static Vector() { } // an explicit class constructor runs initialize() at the class's first use

        /// <summary>
        /// Creates the placeholder only once; it returns null only so that the result can be stored
        /// in the static field whose initializer runs it.
        /// </summary>
        static object initialize()
        {
            if (Dud == null)
                Dud = (new NSObject()).init().retain();
            return null;
        }

        public static Vector vectorWithCapacity(int capacity)
        {
            return (new Vector()).initWithCapacity(capacity);
        }

        public static Vector vector()
        {
            return vectorWithCapacity(1);
        }

        /// <summary>
        /// Fills the new vector from the highest index down, so the first setObject pads every
        /// lower slot in one step and later writes only replace placeholders.
        /// </summary>
        public static Vector vectorWithArray(NSArray array)
        {
            int count = array.count();
            Vector newVector = vectorWithCapacity(count);

            while (count-- > 0)
                newVector.setObject(array.objectAtIndex(count), count);
            return newVector;
        }

        public static Vector vectorWithObject(NSObject obj)
        {
            Vector newVector = vector();
            newVector.addObject(obj);
            return newVector;
        }

        /// <summary>
        /// Hands the current array to conditionalRelease but leaves the field pointing at it, so
        /// callers assign a new array straight after.
        /// </summary>
        public void clearVector()
        {
            conditionalRelease(_array);
        }

        public override void dealloc()
        {
            clearVector();
            base.dealloc();
        }

        /// <summary>
        /// Calls base.init first, then releases the array that the field initializer made before
        /// installing a fresh one sized by capacity.
        /// </summary>
        public Vector initWithCapacity(int capacity)
        {
            base.init();
            _capacity = capacity;
            clearVector();
            setArray(NSMutableArray.arrayWithCapacity(capacity));

            return this;
        }

        /// <summary>
        /// Collects the property list of each entry up to count(), so trailing empty slots are not
        /// written; the result is a dictionary with a single key.
        /// </summary>
        public override NSMutableDictionary propertyListRepresentation()
        {
            int count = this.count();
            NSMutableArray array = NSMutableArray.arrayWithCapacity(count);
            NSMutableDictionary dict = NSMutableDictionary.dictionary();
            int i;

            for (i = 0; i < count; i++)
                array.addObject(((BaseNSObject)_array.objectAtIndex(i)).propertyListRepresentation());
            dict.setObject(array, Constants_DI.VectorKey);
            return dict;
        }

        /// <summary>
        /// When the key is missing the vector is reset to one empty slot; otherwise its contents
        /// are dropped and rebuilt from the stored list. For each list entry a new instance of
        /// class_ is made and initialized from that dictionary, then appended.
        /// </summary>
        public virtual Vector initFromPropertyListRepresentation(NSDictionary dict, Type class_)
        {
            NSObject value = dict.objectForKey(Constants_DI.VectorKey);

            if (!value)
                initWithCapacity(1);
            else
            {
                NSArray list = (NSArray)value;
                int count = list.count();
                int i;

                removeAllObjects();
                for (i = 0; i < count; i++)
                {
                    value = list.objectAtIndex(i);
                    try
                    {
                        value = ((NSObject)Activator.CreateInstance(class_)).initFromPropertyListRepresentation((NSDictionary)value);
                    } catch(Exception e)
				    {	throw e;}
                    addObject(value);
                }
            }
            return this;
        }

        /// <summary>
        /// Copies slots from the last down, so the first copied object pads the copy up to that
        /// index; empty slots are skipped and stay empty in the copy. Each object is copied by
        /// sending it the copyWithZone: selector.
        /// </summary>
        public virtual NSObject copyWithZone(NSZone zone)
        {
            int count = _array.count();
            Vector copy = (new Vector()).initWithCapacity(count);

            while (count-- > 0)
            {
                NSObject obj = objectAtIndex(count);

                if (obj)
                    copy.setObject((NSObject)obj.call(new SEL("copyWithZone:"), zone), count);
            }

            return copy;
        }

        /// <summary>
        /// Sorts the raw array, so the comparator also receives any placeholder entries it holds,
        /// and the result is rebuilt into a new vector through vectorWithArray.
        /// </summary>
        public Vector sortedVectorUsingFunction(SortFunctionEvent comparator, object context)
        {
            NSArray sortedArray = _array.sortedArrayUsingFunction(comparator, context);
            Vector sortedVector = Vector.vectorWithArray(sortedArray);

            return sortedVector;
        }


        /// <summary>
        /// Field initializers run before any constructor body, so every Vector starts with an empty
        /// array even if no init method runs.
        /// </summary>
        protected NSMutableArray _array = new NSMutableArray();

        public Vector()
        {
        }

        /// <summary>
        /// Walks back from the raw end past empty slots, so trailing placeholders are not counted:
        /// for [A, empty, B, empty, empty], i falls from 5 to 3 and count() returns 3.
        /// </summary>
        public int count()
        {
            int i = _array.count();

            while (i > 0 && objectAtIndex(i - 1) == null)
                i--;
            return i;
        }

       /// <summary>
       /// Appends at this vector's count(), and j advances even past empty source slots, so gaps
       /// carry over: with count() 2 and a source of [X, empty, Y], X lands at 2, slot 3 stays
       /// empty and Y lands at 4.
       /// </summary>
       public void addObjectsFromVector(Vector vector)
        {
            int i = 0;
            int j = count();
            int k = vector.count();

            for (i = 0; i < k; i++, j++)
                setObject(vector.objectAtIndex(i), j);
        }

        /// <summary>
        /// Does nothing when obj tests false, so a slot cannot be emptied through this method.
        /// </summary>
        public void setObject(NSObject obj, int index)
        {
            if (obj)
            {
                // Read only for its side effect: it pads the array up to index so that the replace
                // below always has a slot to overwrite.
                objectAtIndex(index);
                _array.replaceObjectAtIndex(index, obj);
            }
        }

        /// <summary>
        /// A negative index yields null without changing anything. A read past the end still
        /// returns null but first grows the array and _capacity, so reading mutates the vector.
        /// </summary>
        public NSObject objectAtIndex(int index)
        {
            NSObject obj;

            if (index < 0 || !_array)
                return null;
            else if (_array.count() > index)
                return (obj = _array.objectAtIndex(index)) == Dud ? null : obj;
            else
            {
                // Pads with the placeholder up to and including index: reading index 4 of a
                // two-entry array appends three placeholders, and _capacity becomes 5 if it was
                // smaller.
                while (_array.count() <= index)
                    _array.addObject(Dud);
                if (_capacity <= index)
                    _capacity = index + 1;
                return null;
            }
        }

        /// <summary>
        /// Writes at count(), so the object fills the first trailing empty slot: in [A, empty,
        /// empty] it goes to index 1, not to index 3.
        /// </summary>
        public void addObject(NSObject obj)
        {
            setObject(obj, count());
        }

        /// <summary>
        /// Casts the argument to NSMutableArray and swaps it in without releasing the array it
        /// replaces.
        /// </summary>
        public void setArray(NSArray array)
        {
            _array = (NSMutableArray)array;
        }

        public NSArray array()
        {
            return _array;
        }

        /// <summary>
        /// This method and the pass-through methods after it act on the raw array, so placeholders
        /// count as entries; enumerators may yield Dud, and removing or inserting shifts the
        /// indices of every later slot.
        /// </summary>
        public int indexOfObject(NSObject obj)
        {
            return _array.indexOfObject(obj);
        }

        public NSEnumerator objectEnumerator()
        {
            return _array.objectEnumerator();
        }
	
        public NSEnumerator reverseObjectEnumerator()
        {
            return _array.reverseObjectEnumerator();
        }

        public override NSString description()
        {
            return _array.description();
        }

        public bool containsObject(NSObject obj)
        {
            return _array.containsObject( obj);
        }

        public int indexOfObjectIdenticalTo(NSObject obj)
        {
            return _array.indexOfObjectIdenticalTo(obj);
        }

        /// <summary>
        /// Empties the raw array but leaves _capacity as it was.
        /// </summary>
        public void removeAllObjects()
        {
            _array.removeAllObjects();
        }

        public void removeObject(NSObject obj)
        {
            _array.removeObject(obj);
        }

        public void removeObjectAtIndex(int index)
        {
            _array.removeObjectAtIndex(index);
        }

        public void insertObject(NSObject obj, int index)
        {
            _array.insertObject(obj, index);
        }

        public void replaceObjectAtIndex(int index, NSObject obj)
        {
            _array.replaceObjectAtIndex(index, obj);
        }

        /// <summary>
        /// Unlike the init methods this takes over the given array's winArray into the
        /// field-initialized array, and _capacity starts at that array's count.
        /// </summary>
        public Vector(NSArray array)
        {
            base.init();
            clearVector();
            _array.winArray = array.winArray;
            _capacity = _array.count();
        }

        /// <summary>
        /// An explicit cast of an NSArray builds a new Vector over the same winArray through the
        /// constructor above.
        /// </summary>
        static public explicit operator Vector(NSArray array)
        {
            Vector vector = new Vector(array);

            return vector;
        }
    }

    /// <summary>
    /// Holds attributes in slots whose index selects their name in _names and, in parallel, in
    /// _mathematicalNames; slots 0, 1 and 2 are read as width, depth and height.
    /// </summary>
    public class DesignerAttributeVector : Vector
    {
        private DesignerGraphic _actualParent;
        private Vector _mathematicalNames;
        private Vector _names;
        private int _defaultExpressionForm;

        /// <summary>
        /// Returned as the row text by objectValue.
        /// </summary>
        public static new NSString DesignerNumberOfAxesKey = NSObject.ns("3");

        /// <summary>
        /// Hides the inherited static member, and this version always returns null.
        /// </summary>
        public static new Vector names()
        {
            return null;
        }

        //---- IDesignerXMLProtocol protocol ----
        public override NSMutableDictionary propertyListRepresentation()
        {
            // Keys each stored attribute's property list by its key(), skipping empty slots;
            // initFromPropertyListRepresentation below takes those keys back to slots through the
            // name tables.
            NSMutableDictionary PList = NSMutableDictionary.dictionary();
            int count = this.count();
            int range = count;

            for (count = 0; count < range; count++)
            {
                DesignerAttribute attribute = (DesignerAttribute)objectAtIndex(count);

                if (attribute)
                    PList.setObject(attribute.propertyListRepresentation(), attribute.key());
            }

            return PList;
        }

        public virtual DesignerAttribute newAttribute()
        {
            return new DesignerAttribute();
        }

        /// <summary>
        /// Creates or reparses the attribute at index from an expression string, using the slot's
        /// name from _names. In both cases the vector becomes the attribute's parent vector.
        /// </summary>
        public DesignerAttribute setExpression(NSString expression, int index)
        {
            DesignerAttribute newAttribute = null;

            // The code treats int.MaxValue as a "not found" index, so an unmatched key lookup, or
            // a false expression, leaves the vector untouched and returns null.
            if (index != int.MaxValue && expression)
            {
                NSString name = (NSString)_names.objectAtIndex(index);

                // An existing slot is reparsed in place. A new attribute is created for any empty
                // slot, including one beyond count().
                if (objectAtIndex(index))
                {
                    newAttribute = (DesignerAttribute)objectAtIndex(index);
                    newAttribute.initFromPropertyListRepresentation(expression, name);
                }
                else
                {
                    newAttribute = this.newAttribute();
                    newAttribute.init();
                    newAttribute.setIdentifier(index);
                    newAttribute.initFromPropertyListRepresentation(expression, name);
                    setObject(newAttribute, index);
                }
                newAttribute.setParentVector(this);
            }
            return newAttribute;
        }
	
        public DesignerAttributeVector()
        {

        }

        /// <summary>
        /// Resolves key to a slot through the display-name table only; mathematical names must be
        /// translated before this call.
        /// </summary>
        public DesignerAttribute setExpression(NSString expression, NSString key)
        {
            int index = _names.indexOfObject(key);

            return setExpression(expression, index);
        }

        /// <summary>
        /// Returns NaN for an empty slot; an index past the end pads the vector as a side effect of
        /// the read.
        /// </summary>
        public double valueAtIndex(int index)
        {
            DesignerAttribute attribute = (DesignerAttribute)objectAtIndex(index);

            return attribute ? attribute.doubleValue() : double.NaN;
        }

        /// <summary>
        /// Unlike setExpression, this creates a new attribute only when index equals count(), so a
        /// value can be appended just at the next free position.
        /// </summary>
        public DesignerAttribute setValue(double value, int index)
        {
            int count = this.count();
            DesignerAttribute attribute = null;

            if (index != int.MaxValue)
            {
                // An index below count() is assumed to hold an attribute, whose value alone is
                // replaced.
                if (count > index)
                {
                    attribute = (DesignerAttribute)objectAtIndex(index);
                    attribute.setDoubleValue(value);
                }
                else if (count == index)
                {
                    // The new attribute takes the vector's default expression form, the slot's
                    // name and the value, and its identifier is set to the slot index, which
                    // indexOfChildAttribute relies on.
                    attribute = newAttribute();
                    attribute.initWithExpressionForm((char)_defaultExpressionForm, (NSString)_names.objectAtIndex(index), value);
                    attribute.setIdentifier(index);
                    setObject(attribute, index);
                }
                attribute.setParentVector(this);
            }

            return attribute;
        }

        /// <summary>
        /// Walks this vector's count() slots and expects both vectors to hold an attribute in each
        /// of them; each attribute keeps its own object and takes over the other's expression,
        /// value and common bits.
        /// </summary>
        public void shareExpressionsAndValuesFrom(DesignerAttributeVector otherVector)
        {
            int count = this.count();

            while (count-- > 0)
            {
                DesignerAttribute myAttribute = (DesignerAttribute)objectAtIndex(count);
                DesignerAttribute otherAttribute = (DesignerAttribute)otherVector.objectAtIndex(count);

                myAttribute.replaceExpression(otherAttribute.expression());
                myAttribute.setDoubleValue(otherAttribute.doubleValue());
                otherAttribute.copyCommonBitsTo(myAttribute);
            }
        }

        /// <summary>
        /// Goes through setExpression, so empty slots in this vector get new attributes; the other
        /// vector must hold an attribute at every index below this vector's count().
        /// </summary>
        public void setExpressionsAndValuesFrom(DesignerAttributeVector otherVector)
        {
            int count = this.count();

            while (count-- > 0)
            {
                DesignerAttribute otherAttribute = (DesignerAttribute)otherVector.objectAtIndex(count);
                DesignerAttribute myAttribute = setExpression(otherAttribute.expression(), count);

                myAttribute.setExpressionForm(otherAttribute.expressionForm());
                myAttribute.setDoubleValue(otherAttribute.doubleValue());
                myAttribute.setValueLockLevel(otherAttribute.valueLockLevel());
                myAttribute.prepareToParse(otherAttribute.parsingPreparationState());
                myAttribute.setExpressionLockLevel(otherAttribute.expressionLockLevel());
                myAttribute.setAttributeSearchesObjectFirst(otherAttribute.searchesObjectFirst());
            }
        }

        /// <summary>
        /// Copies only the values through setValue; for each index below count() that updates the
        /// existing attribute in place.
        /// </summary>
        public void setValuesFrom(DesignerAttributeVector other)
        {
            int count = this.count();

            while (count-- > 0)
            {
                DesignerAttribute otherAttribute = (DesignerAttribute)other.objectAtIndex(count);

                setValue(otherAttribute.doubleValue(), count);
            }
        }

        public void setExpressionsFromCurrentValues()
        {
            int count = this.count();

            while (count-- > 0)
            {
                DesignerAttribute attribute = (DesignerAttribute)objectAtIndex(count);

                attribute.setExpressionFromCurrentValue();
            }
        }

        /// <summary>
        /// Counts down from _capacity rather than count(), so it also reaches slots past the last
        /// filled one, and it skips empty slots.
        /// </summary>
        public void clearAllExpressions()
        {
            int count = _capacity;

            while (count-- > 0)
            {
                DesignerAttribute attribute = (DesignerAttribute)objectAtIndex(count);

                if (attribute)
                    attribute.clearExpression();
            }
        }

        /// <summary>
        /// Each dictionary key is an attribute name and each value an expression. Except in a
        /// ThreeDSize, a mathematical name is first swapped for the display name at the same index,
        /// because setExpression looks keys up in _names alone.
        /// </summary>
        public override NSObject initFromPropertyListRepresentation(NSDictionary dict)
        {
            NSEnumerator ENUM = dict.keyEnumerator();
            DesignerAttribute attribute;
            NSString key;

            while ((key = (NSString)ENUM.nextObject()))
            {
                NSString expression = (NSString)dict.objectForKey(key);

                // A key found in neither table resolves to the not-found index, and setExpression
                // then ignores it.
                if (!isKindOfClass(typeof(ThreeDSize)))
                    if (_mathematicalNames.containsObject(key))
                    {
                        int index = _mathematicalNames.indexOfObject(key);

                        key = (NSString)_names.objectAtIndex(index);
                    }
                attribute = setExpression(expression, key);
            }

            return this;
        }

        public override void dealloc()
        {
            base.dealloc();
        }

        /// <summary>
        /// Makes an instance of the given type through its parameterless constructor and then runs
        /// the virtual initWithIdentifier on it.
        /// </summary>
        public static DesignerAttributeVector newWithIdentifier(Type destinationType, int identifier, char expressionForm)
        {
            DesignerAttributeVector destination = (DesignerAttributeVector)Activator.CreateInstance(destinationType);

            destination.initWithIdentifier(identifier, expressionForm);
            return destination;
        }

        //---- autoinitializing methods ----
        public virtual DesignerAttributeVector initWithIdentifier(int identifier, char expressionForm)
        {
            // The base version sets nothing up, so a vector made through newWithIdentifier gets
            // its name tables only from an override.
            return this;
        }

        /// <summary>
        /// Starts with three slots and keeps the given name vectors by reference; the identifier is
        /// set here and passed on by copyWithZone.
        /// </summary>
        public DesignerAttributeVector initWithNames(Vector names, Vector mathematicalNames, int identifier, char expressionForm)
        {
            initWithCapacity(3);
            setDefaultExpressionForm(expressionForm);
            setIdentifier(identifier);
            _mathematicalNames = mathematicalNames;
            _names = names;

            return this;
        }

        //---- miscellaneous ---- 
        public override NSObject copyWithZone(NSZone zone)
        {
            NSObject.class_alloc(GetType());
            // The copy shares the name tables, identifier and default form; every slot below
            // count() must hold an attribute to be copied.
            DesignerAttributeVector copy = ((DesignerAttributeVector)NSObject.class_alloc(class_)).initWithNames(_names, _mathematicalNames, identifier(), (char)_defaultExpressionForm);
            int count = this.count();

            while (count-- > 0)
            {
                DesignerAttribute attribute = (DesignerAttribute)objectAtIndex(count);

                attribute = (DesignerAttribute)attribute.copyWithZone(zone);
                copy.setObject(attribute, count);
                // Each copied attribute is pointed at the copy as its parent vector, so it never
                // refers back to the source vector.
                attribute.setParentVector(copy);
            }

            return copy;
        }

        /// <summary>
        /// Visits every slot but logs only the attribute at index 2, so vectors with fewer than
        /// three filled slots log nothing.
        /// </summary>
        public void logWithReason(NSString reason)
        {
            int count = this.count();

            while (count-- > 0)
            {
                DesignerAttribute attribute = (DesignerAttribute)objectAtIndex(count);

                if (count == 2)
                    attribute.logWithReason(reason);
            }
        }

        /// <summary>
        /// This and the two methods after it change this vector in place, slot by slot over this
        /// vector's count(), and return this so calls can be chained.
        /// </summary>
        public DesignerAttributeVector add(DesignerAttributeVector otherVector)
        {
            int count = this.count();

            while (count-- > 0)
            {
                DesignerAttribute attribute = (DesignerAttribute)objectAtIndex(count);
                DesignerAttribute otherAttribute = (DesignerAttribute)otherVector.objectAtIndex(count);

                attribute.setDoubleValue(attribute.doubleValue() + otherAttribute.doubleValue());
            }

            return this;
        }

        public DesignerAttributeVector subtract(DesignerAttributeVector otherVector)
        {
            int count = this.count();

            while (count-- > 0)
            {
                DesignerAttribute attribute = (DesignerAttribute)objectAtIndex(count);
                DesignerAttribute otherAttribute = (DesignerAttribute)otherVector.objectAtIndex(count);

                attribute.setDoubleValue(attribute.doubleValue() - otherAttribute.doubleValue());
            }

            return this;
        }

        /// <summary>
        /// Subtracts factor times the other value from each slot: with (1, 2, 3), other (1, 1, 1)
        /// and factor 2 the result is (-1, 0, 1).
        /// </summary>
        public DesignerAttributeVector subtractMultiple(double factor, DesignerAttributeVector otherVector)
        {
            int count = this.count();

            while (count-- > 0)
            {
                DesignerAttribute attribute = (DesignerAttribute)objectAtIndex(count);
                DesignerAttribute otherAttribute = (DesignerAttribute)otherVector.objectAtIndex(count);

                attribute.setDoubleValue(attribute.doubleValue() - factor * otherAttribute.doubleValue());
            }
            return this;
        }

        /// <summary>
        /// Slot 0 is width, slot 1 depth and slot 2 height; each accessor expects its slot to hold
        /// an attribute.
        /// </summary>
        public virtual double width()
        {
            return ((DesignerAttribute)objectAtIndex(0)).doubleValue();
        }

        public virtual double depth()
        {
            return ((DesignerAttribute)objectAtIndex(1)).doubleValue();
        }

        public virtual double height()
        {
            return ((DesignerAttribute)objectAtIndex(2)).doubleValue();
        }

        /// <summary>
        /// Compares exactly the first three slots by their double values, whatever count() is;
        /// because NaN never equals itself, a NaN slot makes the vectors unequal.
        /// </summary>
        public bool isEqualTo(DesignerAttributeVector other)
        {
            int count = 3;

            if (!other.isKindOfClass(typeof(DesignerAttributeVector)))
                return false;
            while (count-- > 0)
            {
                double value = ((DesignerAttribute)objectAtIndex(count)).doubleValue();
                double otherValue = ((DesignerAttribute)other.objectAtIndex(count)).doubleValue();

                if (value != otherValue)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true when every filled slot reports zero, so an empty vector counts as zero.
        /// </summary>
        public bool isZero()
        {
            int count = this.count();

            while (count-- > 0)
            {
                DesignerAttribute attribute = (DesignerAttribute)objectAtIndex(count);
                if (!attribute.isZero())
                    return false;
            }
            return true;
        }

        public void setToZero()
        {
            int count = this.count();

            while (count-- > 0)
            {
                DesignerAttribute attribute = (DesignerAttribute)objectAtIndex(count);

                attribute.setToZero();
            }
        }

        /// <summary>
        /// Puts a newline before each attribute's description, so the text starts with a line break
        /// whenever a slot is present.
        /// </summary>
        public override NSString description()
        {
            NSMutableString string_ = (NSMutableString)NSMutableString.stringWithCapacity(0).retain();
            int count = this.count();
            int range = count;

            for (count = 0; count < range; count++)
            {
                DesignerAttribute attribute = (DesignerAttribute)objectAtIndex(count);

                string_.appendString("\n");
                string_.appendString(attribute.description());
            }
            return string_;
        }

        /// <summary>
        /// True unless indexOfObject reports the not-found value int.MaxValue.
        /// </summary>
        public override bool containsAttribute(DesignerAttribute attribute)
        {
            return (!(indexOfObject(attribute) == int.MaxValue));
        }

        public void setDefaultExpressionForm(char defaultExpressionForm)
        {
            _defaultExpressionForm = defaultExpressionForm;
        }

        public char defaultExpressionForm()
        {
            return (char) _defaultExpressionForm;
        }

        /// <summary>
        /// Offers the selector to every slot and returns true if any attribute handled it; the loop
        /// does not stop at the first one that does.
        /// </summary>
        public override bool attributesPerformSelector(SEL sel, NSObject obj, PropagatingFlags propagateTo)
        {
            bool handled = false;
            int count = this.count();

            while (count-- > 0)
            {
                DesignerAttribute attribute = (DesignerAttribute)objectAtIndex(count);

                if (attribute.attributesPerformSelector(sel, obj, propagateTo))
                    handled = true;
            }

            return handled;
        }

        public override void attributesPerformSelector(SEL sel, int value, PropagatingFlags propagateTo)
        {
            int count = this.count();

            while (count-- > 0)
            {
                DesignerAttribute attribute = (DesignerAttribute)objectAtIndex(count);

                attribute.attributesPerformSelector(sel, value, propagateTo);
            }
        }

        public override void attributesPerformSelector(SEL sel, bool value, PropagatingFlags propagateTo)
        {
            int count = this.count();

            while (count-- > 0)
            {
                DesignerAttribute attribute = (DesignerAttribute)objectAtIndex(count);

                attribute.attributesPerformSelector(sel, value, propagateTo);
            }
        }

        /// <summary>
        /// Stores attribute under key unless that exact object is already there; a different
        /// attribute it displaces is released.
        /// </summary>
        public void addAttribute(DesignerAttribute attribute, NSString key, NSMutableDictionary attributesDictionary)
        {
            DesignerAttribute dupAttribute = (DesignerAttribute)attributesDictionary.objectForKey(key);

            if (dupAttribute != attribute)
            {
                attributesDictionary.setObject(attribute, key);
                if (dupAttribute)
                    dupAttribute.release();
            }
        }

        /// <summary>
        /// Maps a name from one table to the name at the same index in the other, for example
        /// mathematical to display. When both fields are the same vector, or the key is in neither,
        /// it returns null.
        /// </summary>
        public NSString aliasForKey(NSString key)
        {
            if (_mathematicalNames != _names)
            {
                if (_mathematicalNames.containsObject(key))
                {
                    int index = _mathematicalNames.indexOfObject(key);

                    return (NSString)_names.objectAtIndex(index);
                }
                else if (_names.containsObject(key))
                {
                    int index = _names.indexOfObject(key);

                    return (NSString)_mathematicalNames.objectAtIndex(index);
                }
            }
            return null;
        }

        /// <summary>
        /// Registers each attribute under its own key and, when one exists, under its alias too, so
        /// the dictionary can find it by either name.
        /// </summary>
        public void addAttributesToAttributesDictionary(NSMutableDictionary attributesDictionary)
        {
            int count = this.count();

            while (count-- > 0)
            {
                DesignerAttribute attribute = (DesignerAttribute)objectAtIndex(count);
                NSString key = attribute.key();

                addAttribute(attribute, key, attributesDictionary);
                if ((key = aliasForKey(key)))
                    addAttribute(attribute, key, attributesDictionary);
            }
        }

        //---- DesignerNode protocol ----
        public override DesignerNode actualParent()
        {
            // Returns the graphic recorded by setParent, which may differ from the parent the base
            // node keeps.
            return _actualParent;
        }

        public void setActualParent(DesignerGraphic actualParent)
        {
            _actualParent = actualParent;
        }

        /// <summary>
        /// Records the parent as the owning graphic, which throws if it is not a DesignerGraphic,
        /// then gives every attribute that same parent rather than this vector.
        /// </summary>
        public override void setParent(DesignerNode parent, bool recursively)
        {
            setActualParent((DesignerGraphic)parent);
            setParent(parent, recursively, false);
        }

        /// <summary>
        /// When selfIsParentOfChildren is true the attributes are parented to this vector instead
        /// of to parent.
        /// </summary>
        public void setParent(DesignerNode parent, bool recursively, bool selfIsParentOfChildren)
        {
            int count = this.count();

            // The vector's own parent is set before parent may be swapped for this, so the node
            // always receives the argument it was given.
            base.setParent(parent, recursively);
            if (selfIsParentOfChildren)
                parent = this;
            while (count-- > 0)
            {
                DesignerAttribute attribute = (DesignerAttribute)objectAtIndex(count);

                attribute.setParent(parent, recursively);
            }
        }

        /// <summary>
        /// An attribute that is not in the vector falls back to axis 0.
        /// </summary>
        public int parserAxisForAttribute(DesignerAttribute attribute)
        {
            int index = indexOfObject(attribute);

            if (index == int.MaxValue)
                index = 0;
            return index;
        }

        /// <summary>
        /// Tries the attribute's identifier as a slot index first, since setExpression and setValue
        /// set it to the slot; if that slot holds a different object, the base search is used.
        /// </summary>
        public override int indexOfChildAttribute(NSObject attribute)
        {
            int index = ((DesignerNode)attribute).identifier();
            DesignerNode child = (DesignerNode)objectAtIndex(index);

            if (attribute.isEqualTo(child))
                return index;
            else
                return base.indexOfChildAttribute(attribute);
        }

        //---- DesignerOutlineViewProtocol protocol ----
        public override NSObject childAtIndex(int index, IDesignerRenderingProtocol view)
        {
            // A cutting-diagram view shows only two children, and doubling the index maps rows 0
            // and 1 to slots 0 and 2.
            if (view != null && view.isCuttingDiagram())
                index *= 2;
            return objectAtIndex(index);
        }

        /// <summary>
        /// Must match childAtIndex: two rows in a cutting-diagram view, otherwise three.
        /// </summary>
        public override int numberOfChildrenInView(IDesignerRenderingProtocol view)
        {
            return (view != null && view.isCuttingDiagram()) ? 2 : 3;
        }

        public override NSString objectValue()
        {
            return DesignerNumberOfAxesKey;
        }

        public override void setObjectValue(NSString value)
        {
        }

        public override bool objectValueIsMutable()
        {
            return false;
        }

        public override NSString key()
        {
            return _name;
        }

        /// <summary>
        /// Ignores a false key or the same object. Otherwise it overwrites the existing mutable
        /// name in place, so holders of that string see the change; a first name is either retained
        /// as is, when already an NSMutableString, or retained as a mutable copy.
        /// </summary>
        public override void setKey(NSString key)
        {
            if (key && key != _name)
                if (_name)
                    _name.setString(key);
                else if (((NSObject)key).class_ == typeof(NSMutableString))
                    _name = (NSMutableString)((NSObject)key).retain();
                else
                    _name = (NSMutableString)((NSObject)key.mutableCopy()).retain();
        }
    }

    /// <summary>
    /// Passes strings through unchanged as object values, and while the user types it completes the
    /// word under the caret from the units manager, or else from the attribute, selecting the
    /// completed part.
    /// </summary>
    public class DesignerAutoCompletionFormatter : NSFormatter
    {
        protected DesignerAttribute _attribute;
        protected DesignerUnitsManager _unitsManager;
        protected NSCharacterSet _letterCharacterSet;
        protected NSCharacterSet _illegalCharacterSet;
        protected bool _shouldLookupForAttribute;
        protected bool _enabled;

        /// <summary>
        /// Starts enabled with attribute lookup on; the character sets used for checking typed
        /// input are fetched here.
        /// </summary>
        public override NSObject init()
        {
            base.init();
            _enabled = true;
            _shouldLookupForAttribute = true;
            _illegalCharacterSet = DesignerParser.illegalCharacterSet();
            _letterCharacterSet = NSCharacterSet.letterCharacterSet();

            return this;
        }

        public void setEnable(bool enable)
        {
            _enabled = enable;
        }

        public void setShouldLookupForAttribute(bool shouldLookupForAttribute)
        {
            _shouldLookupForAttribute = shouldLookupForAttribute;
        }

        public void setAttribute(DesignerAttribute attribute)
        {
            _attribute = attribute;
        }

        public void setUnitsManager(DesignerUnitsManager unitsManager)
        {
            _unitsManager = unitsManager;
        }
        //---- NSFormatter  ----

        public override NSString stringForObjectValue(NSObject obj)
        {
            // The object value is the string itself, so both conversions are plain casts.
            return (NSString)obj;
        }

        /// <summary>
        /// Always succeeds and never fills in error.
        /// </summary>
        public override bool getObjectValue(ref NSObject obj, NSString string_, NSString error)
        {
            obj = string_;
            return true;
        }

        /// <summary>
        /// Following NSFormatter, returning true accepts the edit as typed; returning false either
        /// rejects it or, once partialStringPtr and the selection have been replaced, makes the
        /// field show the completed text.
        /// </summary>
        public override bool isPartialStringValid(ref NSString partialStringPtr, ref NSRange proposedSelRangePtr, NSString origString, NSRange origSelRange, NSString error)
        {
            int beginSel = origSelRange.location;
            int length = partialStringPtr.length();
            NSString string_ = partialStringPtr;

            // Looks at the character now at the start of the original selection, which is normally
            // the one just typed; edits that leave nothing at that position are accepted as they
            // are.
            if (_enabled && beginSel < length)
            {
                char firstChar = string_.characterAtIndex((uint)beginSel);

                // An illegal character rejects the edit, leaving the string as it was.
                if (_illegalCharacterSet.characterIsMember(firstChar))
                    return false;
                if (_letterCharacterSet.characterIsMember(firstChar))
                {
                    int endSel;

                    // The word runs forward from the end of the proposed selection while letters
                    // continue.
                    for (endSel = proposedSelRangePtr.location + proposedSelRangePtr.length; endSel < length; endSel++)
                    {
                        firstChar = string_.characterAtIndex((uint)endSel);
                        if (!_letterCharacterSet.characterIsMember(firstChar))
                            break;
                    }

                    // Then it runs backward from the typed character to the first non-letter or
                    // the start of the string.
                    while (beginSel != 0)
                    {
                        firstChar = string_.characterAtIndex((uint)(beginSel - 1));
                        if (!_letterCharacterSet.characterIsMember(firstChar))
                            break;
                        beginSel--;
                    }

                    // Worked example: "3 m" with the caret at 3 becomes "3 mi", proposed selection
                    // {4, 0}; endSel stays 4, beginSel falls to 2, and the word is "mi".
                    NSString userString = string_.substringWithRange(Methods_NS.NSMakeRange(beginSel, endSel - beginSel));
                    NSString foundString = _unitsManager.typeAheadMatch(userString);

                    // The attribute is asked only when the units manager has no match and lookup
                    // is on.
                    if (foundString == null && _shouldLookupForAttribute && _attribute != null)
                        foundString = _attribute.typeAheadMatch(userString);

                    if (foundString)
                    {
                        // Replaces only the word, keeping the text on either side; with a match
                        // of, say, "mile" the string becomes "3 mile".
                        partialStringPtr = NSString.stringWithFormat("{0}{1}{2}", string_.substringToIndex(beginSel), foundString, string_.substringFromIndex(endSel));
                        // Selects from the proposed location to the end of the inserted match: 2 +
                        // 4 - 4 gives length 2, so "le" is selected and typing on replaces it.
                        proposedSelRangePtr.length = beginSel + foundString.length() - proposedSelRangePtr.location;
                        return false;
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Holds a window's title, autosave name, last frame, position code and identifier, and reaches
    /// the undo manager, data and units manager through its document.
    /// </summary>
    public class DesignerWindowController : NSWindowController
    {
        protected string _autosaveName;
        protected string _title;
        protected NSRect _previousFrame;
        protected char _position;
        protected int _identifier;

        public override void showWindow(NSObject sender)
        {
            base.showWindow(sender);
        }

        /// <summary>
        /// The previous frame starts empty and the position code starts as 'C'.
        /// </summary>
        public override NSObject init()
        {
            base.init();
            _previousFrame = Constants_NS.NSZeroRect;
            _position = 'C';
            return this;
        }

        public virtual void updateTitle()
        {
        }

        public void setTitle(NSString title)
        {
            _title = (string)title;
        }

        public NSString title()
        {
            return (NSString)_title;
        }

        /// <summary>
        /// This method and the two lookups after it return null when no document is attached.
        /// </summary>
        public override NSUndoManager undoManager()
        {
            if (document() != null)
                return document().undoManager();
            return null;
        }

        public DesignerDocumentData documentData()
        {
            DesignerDocument document = (DesignerDocument)this.document();

            if (document)
                return ((DesignerDocument)this.document()).documentData();
            return null;
        }

        public DesignerUnitsManager unitsManager()
        {
            if (document() != null)
                return ((DesignerDocument)document()).unitsManager();
            return null;
        }

        public virtual void setPosition(char position)
        {
            _position = position;
        }

        public char position()
        {
            return _position;
        }

        public NSRect previousFrame()
        {
            return _previousFrame;
        }

        /// <summary>
        /// The same name is given to the window frame autosave and later serves as the Windows menu
        /// title and the saved-frame name.
        /// </summary>
        public void setAutosaveName(NSString name)
        {
            _autosaveName = (string)name;
            setWindowFrameAutosaveName(name);
        }

        public void setupPreviousFrame()
        {
            _previousFrame = window().frame();
        }

        public void setIdentifier(int identifier)
        {
            _identifier = identifier;
        }

        public int identifier()
        {
            return _identifier;
        }

        /// <summary>
        /// Moves the window by its top-left corner and records and returns the frame the window
        /// actually ends up with.
        /// </summary>
        public NSRect updateFrameWithTopLeftPoint(NSPoint point)
        {
            NSWindow window = this.window();

            window.setFrameTopLeftPoint(point);
            _previousFrame = window.frame();
            return _previousFrame;
        }

        /// <summary>
        /// Every call, including those from saveWindowFrame, setupPreviousFrame and
        /// updateFrameWithTopLeftPoint, re-adds the window to the application's Windows menu under
        /// the autosave name, except for DesignerDocumentWindowController.
        /// </summary>
        public override NSWindow window()
        {
            NSWindow window = base.window();

            if (!isKindOfClass(typeof(DesignerDocumentWindowController)))
                NSApplication.NSApp.addWindowsItem(window, (NSString)_autosaveName, false);
            return window;
        }

        /// <summary>
        /// Saves under _autosaveName, so setAutosaveName must have run first for the frame to land
        /// under the intended name.
        /// </summary>
        public void saveWindowFrame()
        {
            window().saveFrameUsingName((NSString)_autosaveName);
        }
    }
}
