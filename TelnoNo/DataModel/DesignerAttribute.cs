/*
 * Implements an expression-backed numeric attribute of a designer graphic. It keeps a key, an
 * expression string, a parse tree built from that string, and a cached double value inherited from
 * DesignerNumber. The usual cycle has four steps: setExpression drops the tree; parse builds a new
 * tree through the ancestor graphic's parser; evaluate pushes the tree's result through
 * setDoubleValue; and unparse writes the tree back out as expression text. Attributes referenced
 * by the tree are held in a dictionary, and each of them registers this attribute as a dependent,
 * so a value change marks dependents as needing evaluation. Expression and value lock levels block
 * edits, and descriptionAsEquation and initFromPropertyListRepresentation write and read a compact
 * text form.
 */
using System;
using System.Windows.Forms;
using GLExtras;
using TelnoNo;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
	public class DesignerAttribute: DesignerNumber
	{
		/// <summary>
		/// Mutable key text. Once a key exists, setKeyOnly overwrites this same object in place
		/// instead of replacing it.
		/// </summary>
		private NSMutableString _key;
		private NSMutableString _expression;
		/// <summary>
		/// Attributes whose parse trees reference this one. They are added and removed through
		/// register/unregisterDependentAttribute and walked by propagate and
		/// informDependentsOfKeyChange.
		/// </summary>
		private NSMutableArray _dependentAttributes;
		private DesignerOperand _parseTree;
		private string _error;
		/// <summary>
		/// Attributes referenced by the current parse tree, keyed by their keys.
		/// updateReferencedAttributes rebuilds it on every setParseTree.
		/// </summary>
		private NSMutableDictionary _referencedAttributes;
		/// <summary>
		/// Counter rather than flag: any value above zero locks the expression.
		/// </summary>
		private int _expressionLockLevel;
		private int _parsingPreparationState;
		/// <summary>
		/// One of 'c', 'd', 'n', 'v' or 's' as understood by expressionFormStringValue; init sets
		/// 'c'.
		/// </summary>
		private char _expressionForm;
		/// <summary>
		/// Raised by setExpression and reparse only around their own setParseTree(null) calls.
		/// </summary>
		public bool _debugSettingParseTreeToNull;
		private __needs _needs;
		private __attrFlags _attrFlags;
		
		/// <summary>
		/// Logs only for an attribute keyed "Width" that has a parent. The message carries the
		/// parent's key and name, the form, expression, tree and the value to three decimals, and
		/// nothing is logged while keyboardSwitch returns true.
		/// </summary>
		public override void logWithReason( NSString reason ) 
		{
			DesignerGraphic parentGraphic = (DesignerGraphic)actualParent();
			NSString key = this.key();
			if (parentGraphic!=null && key!=null && key.isEqualToString((NSString)"Width")) 
			{
				reason = NSString.stringWithFormat( "{0} {1} {2} '{3}' {4} e '{5}' pt '{6}' v {7:f3}", 
					reason, parentGraphic.key(), parentGraphic.name(), expressionFormStringValue(), 
					this.key(), expression(), parseTree(), doubleValue() );
				if ( this.keyboardSwitch() ) return;
				Methods_NS.NSLog( reason );
			}
		}
		
		public override NSString name()
		{ 
			// Falls back to the key when no name has been assigned.
			return (_name!=null && (_name is NSString))? _name : key(); 
		}
		
		public override void willChange() { parentGraphic().willChange(); }
		public override void didChange() { parentGraphic().didChange(); }
		public override bool isNumber() { return false; }
		public override bool isAttribute() { return true; }
		/// <summary>
		/// Returns false when there is no parent graphic.
		/// </summary>
		public override bool isAuthored() 
		{ 
			DesignerGraphic graphic = (DesignerGraphic)actualParent();
			return (graphic!=null)? graphic.isAuthoredAttribute( this ) : false;
		}
		
		/// <summary>
		/// These classifications ask the parent. Only isPositional and isPseudoConstant tolerate a
		/// missing parent; the others require one.
		/// </summary>
		public bool isOrigin() { return actualParent().isOriginAttribute(this); }
		public bool isExtent() { return actualParent().isExtentAttribute(this); }
		public bool isPositional() { return (actualParent()!=null)? actualParent().isPositionalAttribute(this) : false; }
		public bool isRestrictor() { return actualParent().isRestrictorAttribute(this); }
		public bool isDimensional() { return actualParent().isDimensionalAttribute(this); }

		public bool parentIsParent() { return actualParent() != null && actualParent().containsAttribute(this); }
		public bool isPseudoConstant() { return actualParent()!=null && actualParent().isPseudoConstantAttribute(this); }
		public int indexWithinParent() { return actualParent().indexOfChildAttribute(this); }
	
		public override void setNeedsUnparsing( bool needsUnparsing ) { _needs.unparsing = needsUnparsing; }
		public void setNeedsEvaluation( bool needsEvaluation ) { _needs.evaluation = needsEvaluation; }

		public override int numberOfChildrenInView( IDesignerRenderingProtocol view ) { return -1; }

		/// <summary>
		/// The leaf of every attributesPerformSelector walk: the attribute performs the selector
		/// itself (parse, evaluate, reverseParse, unparse:, lock levels...), with the argument
		/// only when the selector takes one.
		/// </summary>
		public override bool attributesPerformSelector( SEL sel, NSObject obj, PropagatingFlags propagateTo ) { return performWithArgument( sel, obj ) as bool? ?? false; }
		/// <summary>
		/// Same dispatch as the bool overload above, with any result discarded.
		/// </summary>
		public override void attributesPerformSelector( SEL sel, int value, PropagatingFlags propagateTo ) { performWithArgument( sel, value ); }
		public override void attributesPerformSelector( SEL sel, bool value, PropagatingFlags propagateTo ) { performWithArgument( sel, value ); }
		/// <summary>
		/// A selector taking no arguments is called without the argument, so the value passed in is
		/// ignored.
		/// </summary>
		private object performWithArgument( SEL sel, object argument ) { return sel.argumentCount() == 0 ? call( sel ) : call( sel, argument ); }
		
		/// <summary>
		/// The parse tree is the only child, whatever index is asked for.
		/// </summary>
		public override NSObject childAtIndex( int index, IDesignerRenderingProtocol view ) { return parseTree(); }

		/// <summary>
		/// An attribute held in a vector reports the vector's parent; otherwise it reports the
		/// nearest graphic ancestor.
		/// </summary>
		public override DesignerNode actualParent() 
		{ 
			DesignerAttributeVector vector = parentVector();
			return (vector!=null)? vector.actualParent() : parentGraphic();
		}
	
		/// <summary>
		/// Walks up the _parent chain until it reaches a graphic, and returns null if none is
		/// found.
		/// </summary>
		public override DesignerGraphic parentGraphic()  {
			DesignerNode parent = this._parent;
			while ( parent!=null && !parent.isGraphic() )
				parent = parent.parent();
			return parent as DesignerGraphic;
		}
		
		public override void dealloc() 
		{
			// Severing comes first so that referenced attributes drop this one from their
			// dependent lists before the dictionary is released.
			severInterestFromReferencedAttributes();
			if ( key()!=null ) key().release();
			if ( expression()!=null ) expression().release();
			if ( parseTree()!=null ) parseTree().release();
			dependentAttributes().release();
			referencedAttributes().release();
			base.dealloc();
		}
		
		/// <summary>
		/// Resets both lock levels to zero, sets the form to 'c', shows units, clears the
		/// evaluation flag and creates empty dependent and reference collections. setKeyOnly(null)
		/// is a no-op here and leaves the key null.
		/// </summary>
		public override NSObject init() 
		{
			if ( base.init()!=null ) 
			{
				setValueLockLevel( 0 );
				setExpressionLockLevel( 0 );
				setKeyOnly( null );
				setExpressionOnly( null );
				prepareToParse( 68 ); // 4 + 64
				setExpressionForm( 'c' );
				setShowsUnits( true );
				setKeyEditable( false );
				setNeedsEvaluation( false );
				setAttributeSearchesObjectFirst( false );
				_attrFlags.dependenciesAreAlreadyResolved = false;
				_attrFlags.oneTimeOverrideOfExpressionLock = false;
				_dependentAttributes = new NSMutableArray();
				_referencedAttributes = new NSMutableDictionary();
			}
			return this;
		}

		/// <summary>
		/// Builds the expression from the number. For example, the key-only overload passes 0.0;
		/// doubleValue clamps that to 1e-20, which formats as "0.00000000".
		/// </summary>
		public NSObject initWithExpressionForm( char expressionForm, NSString key, double value )
		{
			if ( init()!=null ) 
			{
				setKeyOnly( key );
				setExpressionForm( expressionForm );
				setDoubleValue( value );
				setExpressionFromCurrentValue();
			}
			return this;
		}
		
		/// <summary>
		/// setExpression leaves no parse tree, so the first parse call builds it.
		/// </summary>
		public NSObject initWithExpressionForm( char expressionForm, NSString key, NSString expression )
		{
			if ( init()!=null ) 
			{
				setKeyOnly( key );
				setExpressionForm( expressionForm );
				setExpression( expression );
			}
			return this;
		}
		
		public NSObject initWithExpressionForm( char expressionForm, NSString key )
		{
			return initWithExpressionForm( expressionForm, key, 0.0 );
		}
		
		/// <summary>
		/// Key and expression are not copied here; copyWithZone supplies them through
		/// initWithExpressionForm. The lock levels are copied afterwards, so a locked source does
		/// not block the copy's expression from being set.
		/// </summary>
		public override void copyCommonBitsTo( NSObject newObject ) 
		{
			DesignerAttribute attribute = newObject as DesignerAttribute;
			base.copyCommonBitsTo( attribute );
			attribute.setAttributeSearchesObjectFirst( _attrFlags.searchesObjectFirst );
			attribute.prepareToParse( parsingPreparationState() );
			attribute.setExpressionLockLevel( expressionLockLevel() );
			attribute.setKeyEditable( _attrFlags.isKeyEditable );
			attribute.setExpressionForm( expressionForm() );
			attribute.setIdentifier( _nodeFlags.identifier );
			attribute.setValueLockLevel( valueLockLevel() );
		}
		
		public NSObject copyWithZone( NSZone zone )
		{
			DesignerAttribute attribute = allocWithZone( zone ) as DesignerAttribute;
			attribute.initWithExpressionForm( expressionForm(), key(), expression() );
			copyCommonBitsTo( attribute );
			return attribute;
		}

		public NSObject allocWithZone( NSZone zone )
		{
			// The zone is not used; a plain initialized instance is returned.
			return new DesignerAttribute().init();
		}
		
		/// <summary>
		/// When a key exists, the result pairs the fully qualified key with the stored expression
		/// text. Without a key it is the tree's text or the expression, and with neither it is just
		/// the key.
		/// </summary>
		public NSString abstractDescriptionUsing( DesignerUnitsManager unitsManager ) 
		{
			if ( parseTree()!=null || expression()!=null )
			{
				NSString myExpression = expression();
				if ( parseTree()!=null ) myExpression = parseTree().stringValueUsing( this.unitsManager(), true );
				if ( key()!=null ) 
				{
					NSString result = NSString.stringWithFormat( "{0} = {1}", fullyQualifiedKey(), expression() );
					return result;
				}
				return myExpression;
			}
			return key();
		} 
		
		/// <summary>
		/// Produces "value = expression : flags". For example, value 12.5, no tree, expression
		/// "Width*2", form 'd', expression lock 2 and value lock 1 give "12.50000000 = Width*2 :
		/// dE2L".
		/// </summary>
		public NSString descriptionAsEquation()
		{
			NSString result = NSObject.ns( NSString.stringWithFormat( "{0:f8}", doubleValue() ) );
			
			if ( parseTree()!=null || expression()!=null ) 
			{
				NSString myExpression = (parseTree()!=null)? parseTree().stringValueUsing(null,false) : expression();
				result = NSObject.ns( NSString.stringWithFormat( "{0} = {1}", result, myExpression ) );
			}
			
			// The separator is added only when at least one flag letter will follow, so a
			// custom-form attribute with no flags has no suffix.
			if ( searchesObjectFirst() || !showsUnits() || valueIsLocked() || expressionIsLocked() || expressionForm()!='c' ) result = result.stringByAppendingString( " : " );
			if ( expressionForm()!='c' ) 
			{
				NSString abbreviation = expressionFormAbbreviation();
				result = result.stringByAppendingString( abbreviation.winString );
			}
			// Flag letters: O for searchesObjectFirst, U for units hidden, E and L for the
			// expression and value locks, each followed by its level when that level exceeds 1.
			if ( searchesObjectFirst() ) result = result.stringByAppendingString( "O" );
			if ( !showsUnits() ) result = result.stringByAppendingString( "U" );
			if ( expressionIsLocked() ) 
			{
				int lockLevel = expressionLockLevel();
				result = NSObject.ns( result.winString + "E" );
				if ( lockLevel>1 ) result = result.stringByAppendingFormat( "{0}", lockLevel );
			}
			if ( valueIsLocked() ) 
			{
				int lockLevel = valueLockLevel();
				result = NSObject.ns( result.winString + "L" );
				if ( lockLevel>1 ) result = result.stringByAppendingFormat( "{0}", lockLevel );
			}
			
			return result;
		}
		
		public override NSString description()
		{ 
			NSString result = descriptionAsEquation();
			if ( _name!=null ) result = NSString.stringWithFormat( "{0} {1}", _name, result );
			return result;
		}
		
		public NSString propertyListRepresentation() { return descriptionAsEquation(); }
		
		/// <summary>
		/// Inverse of descriptionAsEquation. A location of int.MaxValue means the substring was not
		/// found. Tracing "12.50000000 = Width*2 : dE2L": the suffix "dE2L" sets form 'd'. E is at
		/// 1, and the character after it is not the end or a flag letter, so the lock level is read
		/// from "2L" as 2. L is at 3, the next index equals the length 4, so the value lock level
		/// is 1.
		/// </summary>
		public virtual NSObject initFromPropertyListRepresentation( NSString representation, NSString key )
		{
			// parse the units, etc handled by descriptionAsEquation
			int rangeIndex = representation.rangeOfString( " : " ).location;
			int expressionLockLevel = 0;
			int valueLockLevel = 0;
			int temp = 0;
			bool searchesObjectFirst = false;
			bool showsUnits = true;
			if ( rangeIndex!=int.MaxValue ) 
			{
				NSString s = representation.substringFromIndex( rangeIndex + 3 );
				int eIndex = s.rangeOfString( "E" ).location;
				int dIndex = s.rangeOfString( "d" ).location;
				int sIndex = s.rangeOfString( "s" ).location;
				int vIndex = s.rangeOfString( "v" ).location;
				int nIndex = s.rangeOfString( "n" ).location;
				int lIndex = s.rangeOfString( "L" ).location;
				int uIndex = s.rangeOfString( "U" ).location;
				int oIndex = s.rangeOfString( "O" ).location;
				int l = s.length();
				representation = representation.substringToIndex( rangeIndex );
				searchesObjectFirst = !(oIndex==int.MaxValue);
				showsUnits = !(uIndex!=int.MaxValue);
				// When several form letters are present, the later check wins, so 'n' takes
				// precedence. 'c' is never written, so the form stays as it was.
				if ( dIndex !=int.MaxValue ) setExpressionForm( 'd' );
				if ( vIndex !=int.MaxValue ) setExpressionForm( 'v' );
				if ( sIndex !=int.MaxValue ) setExpressionForm( 's' );
				if ( nIndex !=int.MaxValue ) setExpressionForm( 'n' );
				if ( eIndex!=int.MaxValue ) 
				{
					expressionLockLevel = 1;
					temp = eIndex + 1;
					// A level number follows E only when the next character is neither the end nor
					// another flag letter; otherwise the level stays at 1.
					if ( temp != l && temp != lIndex && temp != oIndex && temp != uIndex )
						expressionLockLevel = s.substringFromIndex( temp ).intValue();
				}
				if ( lIndex!=int.MaxValue ) 
				{
					valueLockLevel = 1;
					temp = lIndex + 1;
					if ( temp != l && temp != eIndex && temp != oIndex && temp != uIndex )
						valueLockLevel = s.substringFromIndex( temp ).intValue();
				}
			}
				
			// Text before " = " is the value and text after it is the expression. Without " = ",
			// the whole text is the expression and the value is left alone.
			int equalsRangeIndex = representation.rangeOfString( " = " ).location;
			
			bool hasEquation = !(equalsRangeIndex==int.MaxValue );
			NSString value = null;
			NSString myExpression;
			if ( !hasEquation ) myExpression = (NSString)representation;
			else 
			{
				value = representation.substringToIndex( equalsRangeIndex );
				myExpression = representation.substringFromIndex( equalsRangeIndex + 3 );
			}
			setKeyOnly( key );
			setShowsUnits( showsUnits );
			setAttributeSearchesObjectFirst( searchesObjectFirst );
			// Lock levels are applied last, after the expression and value, so neither an existing
			// lock nor the one being restored blocks them.
			setOneTimeOverrideOfExpressionLock( true );
			setExpression( myExpression );
			if ( hasEquation ) setDoubleValue( value.doubleValue() );
			setExpressionLockLevel( expressionLockLevel );
			setValueLockLevel( valueLockLevel );
			return this;
		}

		/// <summary>
		/// Each dependent must rewrite its expression text with the new key. The one-time override
		/// lets that rewrite pass a locked expression.
		/// </summary>
		public void informDependentsOfKeyChange() 
		{
			int index = dependentAttributes().count();
			while ( index-- > 0 ) 
			{
				DesignerAttribute dependent = dependentAttributes().objectAtIndex(index) as DesignerAttribute;
				dependent.setNeedsUnparsing( true );
				dependent.setOneTimeOverrideOfExpressionLock( true );
			}
		}
		/// <summary>
		/// The identity check keeps duplicates out, which lets unregister remove a single entry.
		/// </summary>
		public void registerDependentAttribute( DesignerAttribute attribute ) 
		{
			NSArray array = dependentAttributes();
			if ( array!=null && array.indexOfObjectIdenticalTo( attribute ) == int.MaxValue )
				dependentAttributes().addObject( attribute );
		}
		public void unregisterDependentAttribute( DesignerAttribute attribute ) 
		{
			int index = dependentAttributes().indexOfObjectIdenticalTo( attribute );
			if ( index!=int.MaxValue )
				dependentAttributes().removeObjectAtIndex( index );
		}
		public NSArray dependentAttributes() { return _dependentAttributes; }

		/// <summary>
		/// As an operand inside another attribute's tree, this attribute contributes itself under
		/// its key. This is how updateReferencedAttributes collects a tree's references.
		/// </summary>
		public override void getReferencedAttributes( NSMutableDictionary referencedAttributes )
		{
			referencedAttributes.setObject( this, key() );
		}
		public NSMutableDictionary referencedAttributes() { return _referencedAttributes; }
		/// <summary>
		/// Every referenced attribute drops this one from its dependents, and then the dictionary
		/// is emptied.
		/// </summary>
		public void severInterestFromReferencedAttributes()
		{
			foreach ( DesignerAttribute attrib in _referencedAttributes.winHashtable.Values )
				attrib.unregisterDependentAttribute( this );
			_referencedAttributes.removeAllObjects();
		}
		/// <summary>
		/// Updates dependency links to match the current tree. Example: old references {A, B}, new
		/// tree references {B, C}. B is removed from the old set because it is still referenced, A
		/// is unregistered, then B and C register this attribute; B is not duplicated because of
		/// the identity check.
		/// </summary>
		public void updateReferencedAttributes()
		{
			NSMutableDictionary _oldRefAtts = _referencedAttributes;
			_referencedAttributes = NSMutableDictionary.dictionary().retain() as NSMutableDictionary;
			if ( _parseTree!=null ) _parseTree.getReferencedAttributes( _referencedAttributes );
			// removeObjectsForKeys leaks memory very badly
			DesignerAttribute attribute;
			NSEnumerator en;
			NSString string_;
			if ( _oldRefAtts!=null ) 
			{
				// for each attribute in the old dictionary, check if it already exists in the new one
				en = ((NSDictionary)_oldRefAtts.copy()).keyEnumerator();
				while ( (string_=(NSString)en.nextObject())!=null ) 
				{
					NSObject oldAttrib = _referencedAttributes.objectForKey( string_ );
					// An entry counts as kept only if the same key maps to an equal attribute; a
					// different attribute under the same key is unregistered below.
					if ( oldAttrib!=null && oldAttrib.isEqualTo( _oldRefAtts.objectForKey( string_ ) ) )
					{
						// if the attribute already exists in the new dictionary then 
						// remove the attribute from the old dictionary because it 
						// will remain a dependant in the new dictionary 
						_oldRefAtts.removeObjectForKey( string_ );
					}
				}
				// for each key in the old dictionary that remains it is no 
				// longer a dependant of the new parse tree.
				en = _oldRefAtts.keyEnumerator();
				while ( (string_=(NSString)en.nextObject())!=null ) 
				{
					attribute = _oldRefAtts.objectForKey( string_ ) as DesignerAttribute;
					if ( attribute!=null ) 
					{
						attribute.unregisterDependentAttribute( this );
					}
				}
			}
			
			// for each attribute using the new dictionary register their 
			// dependency on the 'this' parse tree
			en = _referencedAttributes.keyEnumerator();
			while ( (string_=(NSString)en.nextObject())!=null ) 
			{
				attribute = _referencedAttributes.objectForKey( string_ ) as DesignerAttribute;
				attribute.registerDependentAttribute( this );
			}

			if ( _oldRefAtts!=null ) _oldRefAtts.release();
		}
		
		public NSString fullyQualifiedKey()
		{
			// The key is qualified relative to actualParent by the shared preferences.
			return (NSString)DesignerPreferences.sharedPreferences().fullyQualifiedNameFromParent( actualParent(), (string)key() );
		}
		
		public override NSString key() { return _key; } 
		
		public bool isKeyEditable() { return _attrFlags.isKeyEditable; }
		public void setKeyEditable( bool flag ) { _attrFlags.isKeyEditable = flag; } 

		/// <summary>
		/// A null key is ignored. The first key is stored as a mutable copy; later keys overwrite
		/// that copy's content.
		/// </summary>
		public void setKeyOnly( NSString myKey )
		{
			if ( myKey!=null && myKey!=key() )
			{
				if ( key()!=null ) _key.setString( myKey );
				else _key = myKey.mutableCopy().retain() as NSMutableString;
			}
		}
		
		/// <summary>
		/// Unlike setKeyOnly, this also tells dependents to re-unparse their expressions.
		/// </summary>
		public override void setKey( NSString key ) 
		{ 
			setKeyOnly( key );
			informDependentsOfKeyChange();
		}
		
		/// <summary>
		/// The editable object value is the expression text, and setting it goes through
		/// setExpression with its lock rules.
		/// </summary>
		public override NSString objectValue() { return _expression; }
		public override bool objectValueIsMutable() { return true; }
		public override void setObjectValue( NSString value ) { setExpression( value ); }
		/// <summary>
		/// Parse builds the tree, unparse normalizes the text, and evaluate computes the value,
		/// which is then formatted. The attribute's own units manager is used.
		/// </summary>
		public override NSString objectValueUsing( DesignerUnitsManager unitsManager ) 
		{
			parse();
			unparse(this.unitsManager());
			evaluate();
			return NSObject.ns( base.stringValueUsing( this.unitsManager(), false ) ); 
		}
		/// <summary>
		/// Inside another tree this attribute prints as its name, or as its fully qualified key,
		/// rather than as its value.
		/// </summary>
		public override NSString stringValueUsing( DesignerUnitsManager unitsManager, bool fullyQualifyNames )
		{ 
			if ( fullyQualifyNames ) return fullyQualifiedKey();
			return name(); 
		}

		/// <summary>
		/// Magnitudes at or below 1e-20 become +1e-20, so callers never see zero: both 0 and -1e-25
		/// return 1e-20, while -5 stays -5.
		/// </summary>
		public override double doubleValue()
		{ 
			double value = base.doubleValue();
			return ( Math.Abs(value) > 1e-20 )? value : 1e-20;
		}
		
		public void propagateNeedsEvaluation() 
		{
			setNeedsEvaluation( true );
			propagate();
		}

		/// <summary>
		/// The resolved flag is set for the whole walk so that a dependency cycle stops when it
		/// revisits this attribute. The flag is cleared afterwards so later changes propagate
		/// again.
		/// </summary>
		public override void propagate() 
		{
			// check if we have already resolved our dependencies
			if ( !_attrFlags.dependenciesAreAlreadyResolved ) 
			{
				NSArray dependents = dependentAttributes();
				int index = dependents!=null? dependents.count() : 0;
				_attrFlags.dependenciesAreAlreadyResolved = true;
				while ( index-- > 0 ) 
				{
					DesignerAttribute attribute = dependentAttributes().objectAtIndex(index) as DesignerAttribute;
					attribute.propagateNeedsEvaluation();
				}
				_attrFlags.dependenciesAreAlreadyResolved = false;
			}
		}
		
		/// <summary>
		/// Ignored when the value is locked or the change is 1e-20 or less, and returns false in
		/// that case. A dimensional attribute stores the magnitude, so -3 becomes 3. The parent's
		/// bounds are flagged and dependents are marked for evaluation.
		/// </summary>
		public override bool setDoubleValue( double doubleValue )
		{ 
			bool result = false;
			// Compares against the unclamped base value, so moving from a stored 0 to 1e-20 still
			// counts as a change.
			if ( !valueIsLocked() && 1e-20<Math.Abs(base.doubleValue() - doubleValue) )
			{
				DesignerGraphic parentGraphic = (DesignerGraphic) actualParent();
				if ( parentGraphic!=null && parentGraphic.isDimensionalAttribute(this) && doubleValue<0 )
					doubleValue = -doubleValue;
				
				result = base.setDoubleValue( doubleValue );
				if ( parentGraphic!=null ) 
				{
					parentGraphic.setFollowerNeedsShrinkToFitUpward( true );
					parentGraphic.set2DBoundsNeedUpdating( true, false, true );
				}
				propagate();
			}
			return result;
		}
		
		public override double evaluateUsing( DesignerOperand contextualOperand )
		{
			// When evaluate made no change, the base evaluation is used with this attribute as
			// context.
			if ( !evaluate() ) return base.evaluateUsing( this );
			return doubleValue();
		}
		
		/// <summary>
		/// Needs a tree, so parse must run first; without one, the evaluation flag stays set. The
		/// flag is cleared even when the value lock prevents the update. The result is true only
		/// when setDoubleValue accepted a change.
		/// </summary>
		public override bool evaluate() 
		{
			bool result = false;
			if ( _needs.evaluation && parseTree()!=null ) 
			{
				setNeedsEvaluation( false );
				if ( !valueIsLocked() ) 
				{
					result = setDoubleValue( parseTree().evaluateUsing( this ) );
					logWithReason( NSObject.ns("evaluate") );
				}
			}
			return result;
		}

		/// <summary>
		/// Requires a parse tree. A relative mismatch above 2e-5 records an error: stored 100
		/// against a recomputed 100.01 gives quotient 1.0001 and flags it, while 100.001 passes.
		/// The check is skipped when the recomputed value is 0 or either value has magnitude 1, and
		/// a stored 0 is divided as 1e-20.
		/// </summary>
		public void doublecheck( double doubleValue )
		{
			double otherValue = parseTree().evaluateUsing( this );
			double quotient = otherValue/doubleValue;
			if ( !Constants_DI.isfinite(quotient) && doubleValue==0.0 ) quotient = otherValue/1e-20;
			if ( Math.Abs(quotient-1) > 0.000020 && otherValue!=0 && Math.Abs(otherValue)!=1.0 && Math.Abs(doubleValue)!=1.0 ) 
				setError( Constants_DI.DesignerParseTreeDoublecheckError );
		}

		/// <summary>
		/// Pushes the current value into an invertible tree when the expression is unlocked, then
		/// marks the expression text for rewriting from the changed tree.
		/// </summary>
		public override void reverseParse() 
		{
			if ( parseTree()!=null && !expressionIsLocked() && parseTree().canBeReverseParsed() ) 
			{
				double value = base.doubleValue();
				parseTree().setDoubleValue( value );
				setNeedsUnparsing( true );
			}
		}
		
		/// <summary>
		/// For an attribute in a vector of a 3D graphic, returns the entry at axis from its own
		/// vector, or from bounds3D's other vector when swapping. In all other cases it returns
		/// itself.
		/// </summary>
		public override DesignerOperand swapAttributes( bool swapAttributes, int axis, bool invertAdditionOperation )
		{
			DesignerAttributeVector myVector = parentVector();
			DesignerGraphic parentObject = (DesignerGraphic)actualParent();
			if ( parentObject!=null && myVector!=null && axis<3 && parentObject.is3DGraphic() ) 
			{
				if ( swapAttributes ) myVector = parentObject.bounds3D().getOtherVectorThan( myVector ); // get sibling to flip or stay
				return myVector.objectAtIndex(axis) as DesignerOperand;
			}
			return this;
		}
		
		/// <summary>
		/// A null tree is ignored. The attribute's identifier serves as the axis, and the swapped
		/// operand is used only when the tree is a single attribute reference; composite trees are
		/// stored as given.
		/// </summary>
		public void setParseTree( DesignerOperand parseTree, bool swapAttributes )
		{
			if ( parseTree==null && !_debugSettingParseTreeToNull ) System.Console.WriteLine( "" );
			if ( parseTree==null ) return;
			DesignerOperand mungedParseTree = parseTree.swapAttributes( swapAttributes, _nodeFlags.identifier, swapAttributes );
			bool dependentAttribute = (bool) parseTree.isAttribute();
			setParseTree( dependentAttribute? mungedParseTree : parseTree );
		}
		
		public override int newAxisFromOrientation( char orientation, bool clockwise ) 
		{
			// Authored attributes report -1; others rotate their identifier's axis.
			if ( isAuthored() ) return -1;
			return DesignerFace.rotateAxis( _nodeFlags.identifier, orientation );
		}
		
		public NSString expression() 
		{ 
			return _expression; 
		}
		public bool expressionIsLocked() { return expressionLockLevel()>0; }
		public int expressionLockLevel() { return _expressionLockLevel; }
		public void setExpressionLockLevel( int expressionLockLevel ) 
		{
			_expressionLockLevel = expressionLockLevel;
		}
		/// <summary>
		/// Each increment needs a matching decrement: two locking calls require two unlocking calls
		/// before the expression is editable again.
		/// </summary>
		public override void incrementExpressionLockLevel( bool isIncrementExpressionLockLevel ) 
		{
			_expressionLockLevel += isIncrementExpressionLockLevel? 1 : -1;
		}
		public override void incrementExpressionLockLevel( int isIncrementExpressionLockLevel ) 
		{
			_expressionLockLevel += (bool)(BOOL)isIncrementExpressionLockLevel? 1 : -1;
		}
		public void setOneTimeOverrideOfExpressionLock( bool flag ) { _attrFlags.oneTimeOverrideOfExpressionLock = flag; }

		/// <summary>
		/// Stores a mutable copy of the new text after releasing the old one.
		/// </summary>
		public void replaceExpression( NSString expression )
		{
			if ( expression!=null && (expression.winString=="FixedWidth" || expression.winString=="FixedHeight") ) System.Console.WriteLine( "" );
			if ( _expression!=null ) _expression.release();
			if ( expression!=null ) _expression = expression.mutableCopy();
		}
		/// <summary>
		/// Bypasses locks and clears any error first. The first expression is copied, and later
		/// different text overwrites the existing mutable string. A null arrives as an
		/// empty-expression error and empties the current text; equal text changes nothing.
		/// </summary>
		public void setExpressionOnlyWithForce( NSString expression )
		{
			clearError();
			if ( expression!=null && _expression!=null && ((NSString)_expression).winString=="FixedWidth" && expression.winString=="Width" ) System.Console.WriteLine( "" );
			// eliminate the leaks caused by using mutable strings for expressions
			if ( _expression==null ) replaceExpression( expression );
			else if ( !_expression.isEqualTo( expression ) )
			{
				if ( expression!=null ) _expression.setString( expression );
				else {
					setError( Constants_DI.DesignerEmptyExpressionError );
					if ( ((NSString)_expression).length()>0 ) _expression.setString( Constants_NS.EmptyString );
				}
			}
		} 
		
		public void setExpressionOnly( NSString expression )
		{
			// Blocked silently while locked unless the one-time override is set; the override is
			// consumed only when a set actually happens.
			if ( _attrFlags.oneTimeOverrideOfExpressionLock || !expressionIsLocked() ) 
			{
				setExpressionOnlyWithForce( expression );
				_attrFlags.oneTimeOverrideOfExpressionLock = false;
			}
		}
		
		public void setExpression( NSString myExpression ) 
		{ 
			// Null or identical text is ignored. Otherwise the tree is dropped even if a lock
			// blocked the text, and with no tree, updateReferencedAttributes unregisters every old
			// reference.
			if ( myExpression!=null && !myExpression.isEqualToString( _expression ) ) 
			{
				setExpressionOnly( myExpression );
				_debugSettingParseTreeToNull = true;
				setParseTree( null );
				_debugSettingParseTreeToNull = false;
			} 
		}
		
		public void setExpressionFromCurrentValue() 
		{
			// Eight decimals, matching the value part of descriptionAsEquation.
			setExpression( NSString.stringWithFormat( "{0:f8}", doubleValue() ) ); 
		}

		public void clearExpression()
		{
			expression().release();
			setParseTree( null );
			_expression = null;
		}
		
		public override bool isLockedRegardingExpressions( bool forExpressions ) 
		{ 
			// forExpressions picks the expression lock; otherwise the value lock is used.
			return forExpressions? expressionIsLocked() : valueIsLocked();
		}
		
		public override void setLockLevel( int lockLevel, bool forExpressions ) 
		{ 
			if ( forExpressions ) setExpressionLockLevel( lockLevel );  
			else setValueLockLevel( lockLevel );
		}
		
		public bool searchesObjectFirst() { return _attrFlags.searchesObjectFirst; }
		public char expressionForm() { return _expressionForm; }
		public int parsingPreparationState() { return _parsingPreparationState; }

		public void setExpressionForm( char expressionForm ) { _expressionForm = expressionForm; }
		public override void setAttributeSearchesObjectFirst( bool flag ) { _attrFlags.searchesObjectFirst = flag; }
		public override void prepareToParse( int parsingPreparationState ) { _parsingPreparationState = parsingPreparationState; }
		
		/// <summary>
		/// Takes the first letter of the long form name, which gives the letters that
		/// initFromPropertyListRepresentation reads back.
		/// </summary>
		public NSString expressionFormAbbreviation() { return expressionFormStringValue().substringToIndex(1); }
		
		public NSString expressionFormStringValue() 
		{
			switch ( expressionForm() ) 
			{
				case 'c': return NSObject.ns( "custom" );
				case 'd': return NSObject.ns( "dependent" );
				case 'n': return NSObject.ns( "name" );
				case 'v': return NSObject.ns( "value" );
				case 's': return NSObject.ns( "scale" );
				default : break;
			}
			return Constants_NS.EmptyString;
		}
		
		public char defaultExpressionForm() 
		{
			// The enclosing vector decides if there is one; otherwise the parent graphic decides.
			DesignerAttributeVector vector = parentVector();
			if ( vector!=null ) return vector.defaultExpressionForm();
			return (char) ((DesignerGraphic)actualParent()).defaultExpressionFormFor( this );
		}
		
		public bool needsParsing() 
		{
			// True whenever no tree exists, even when there is no expression to parse.
			return (_parseTree==null);
		}
		public DesignerOperand parseTree() { return _parseTree; }
		public NSString error() { return NSObject.ns(_error); }
		/// <summary>
		/// Leaves an empty error, so the next setError will be accepted.
		/// </summary>
		public void clearError() { _error = (string)Constants_NS.EmptyString; } 

		public override bool isUnresolved()
		{
			return parseTree()!=null? parseTree().isUnresolved() : true;
		}
		
		public void setError( NSString error ) 
		{
			// Keeps the first error; later ones are dropped until clearError runs.
			if ( this.error()==null || this.error().winString.Length==0 ) _error = (string)error; 
		}
		
		/// <summary>
		/// Chooses the graphic whose parser and type-ahead serve this attribute. With
		/// searchesObjectFirst it is the immediate parent. Otherwise it climbs: for an attribute of
		/// G inside group P inside document D, parent P is a group, so P is returned. A parent
		/// sitting directly under the document is returned as is.
		/// </summary>
		public DesignerGraphic ancestor() 
		{
			DesignerNode parent = this.parent();
			if ( !searchesObjectFirst() ) 
			{
				DesignerNode super = parent.parent();
				while ( super!=null && !super.isDocument() ) 
				{
					parent = super;
					super = parent.parent();
					if ( parent==null || parent.isGroup() ) break;
				}
			}
			return parent as DesignerGraphic;
		}

		public NSString typeAheadMatch( NSString myString ) 
		{ 
			return ancestor().typeAheadMatch( myString );
		}

		/// <summary>
		/// A composite tree is adopted as a child; an attribute reference keeps its own parent. A
		/// non-null tree marks the text for unparsing and marks this attribute and its dependents
		/// for evaluation. References are refreshed either way.
		/// </summary>
		public void setParseTree( DesignerOperand parseTree ) 
		{ 
			if ( parseTree==null && !_debugSettingParseTreeToNull ) System.Console.WriteLine( "" );
			_parseTree = parseTree;
			if ( _parseTree!=null ) 
			{
				if ( !_parseTree.isAttribute() ) _parseTree.setParent( (DesignerNode)this, true );
				setNeedsUnparsing( true );
				propagateNeedsEvaluation();
			}
			updateReferencedAttributes();
		}
		
		public DesignerOperand createParseTree() 
		{
			return ancestor().applyParserTo(this);
		}
		
		/// <summary>
		/// Runs only when there is no tree but there is text. A detached attribute takes the text's
		/// number directly, so "2.5" gives 2.5 and no tree is built. Otherwise the ancestor parses
		/// it.
		/// </summary>
		public override bool parse() 
		{
			bool result = (_parseTree==null) && (_expression!=null);
			if ( result ) 
			{
				if ( _parent==null ) base.setDoubleValue( ((NSString)_expression).doubleValue() );
				else setParseTree( createParseTree() ); 
			}
			return result;
		}
		
		/// <summary>
		/// Forces a rebuild even when a tree already exists.
		/// </summary>
		public override void reparse() 
		{ 
			_debugSettingParseTreeToNull = true;
			setParseTree( null ); 
			_debugSettingParseTreeToNull = false;
			parse(); 
		} 

		/// <summary>
		/// Writes the tree's text through setExpressionOnly, so locks apply and the tree is kept.
		/// The flag is cleared even if a lock blocks the write.
		/// </summary>
		public override bool unparse( DesignerUnitsManager unitsManager ) 
		{
			bool result = _needs.unparsing;
			if ( result ) 
			{
				setNeedsUnparsing( false );
				setExpressionOnly( _parseTree.stringValueUsing( this.unitsManager(), false ) );
			}
			return result;
		}
		
	}
	
}
