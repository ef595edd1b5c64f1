/*
 * Tests the lock components two ways: by replaying a stage's recorded route and pressing its
 * on-screen keys, and by building each lock on a bare GameObject and calling it through
 * reflection. Lock<T> fills scene references, sets fields by name and subscribes to the clear and
 * faild UnityEvents, so each firing is appended to heard in order. Toggle reaches the same generic
 * method for a Type known only at run time, which lets one Theory cover all four toggle lock
 * classes. The constructor starts Mini, and the stage tests then start their own scene.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

// The lock inputs and the soft keyboards: through the stages' wiring, then their own rules.
public class LockTests : Play {
	/// <summary>
	/// Tests compare the whole sequence, so an extra or missing event firing fails the assertion,
	/// not just a wrong one.
	/// </summary>
	readonly List<string> heard = new List<string>();

	public LockTests() { Start( "Mini" ); }

	// A lock on an object of its own, its scene references filled, clear and faild heard.
	T Lock<T>( params (string field, object value)[] values ) where T : MonoBehaviour {
		GameObject go = new GameObject( typeof( T ).Name );
		T c = go.AddComponent<T>();
		// The given values are set after Fill, so they override anything Fill put into the same
		// fields.
		SceneLoader.Fill( c, go );
		foreach( var (field, value) in values ) {
			Field( typeof( T ), field ).SetValue( c, value );
		}
		( (UnityEvent)Field( typeof( T ), "clear" ).GetValue( c ) ).AddListener( () => heard.Add( "clear" ) );
		( (UnityEvent)Field( typeof( T ), "faild" ).GetValue( c ) ).AddListener( () => heard.Add( "faild" ) );
		// One engine frame passes before the lock is returned, so its first-frame work has run
		// before a test calls it.
		Engine.Frame();
		return c;
	}

	/// <summary>
	/// NonPublic is included so that private fields and compiler backing fields such as
	/// &lt;input_num&gt;k__BackingField are found. An unknown name returns null and fails at the
	/// later GetValue or SetValue call.
	/// </summary>
	static FieldInfo Field( Type t, string name ) => t.GetField( name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );
	/// <summary>
	/// Each object gets a Collider, a SpriteRenderer and a SpriteController with four empty sprite
	/// slots: the parts the toggle's enabling and look modes touch.
	/// </summary>
	static GameObject[] Objs( int n ) { GameObject[] a = new GameObject[n]; for( int i = 0; i < n; i++ ) { a[i] = new GameObject( "e" + i ); a[i].AddComponent<Collider>(); a[i].AddComponent<SpriteRenderer>(); a[i].AddComponent<SpriteController>().sprites = new Sprite[4]; } return a; }
	/// <summary>
	/// GetMethod looks up public methods by name only; a name with overloads would throw
	/// AmbiguousMatchException.
	/// </summary>
	static void Call( object o, string method, params object[] args ) => o.GetType().GetMethod( method ).Invoke( o, args );

	// ---- through the stages ----

	[Fact]
	public void ToggleLock_HoldsTheBarsUntilItsCheckThenOpens() {
		// The recorded route brings Stage07 up to the point where the lock can be reached.
		Start( "Stage07", System.IO.File.ReadAllText( "routes/Stage07.input" ) );
		Do( "press back" );
		// With no settle time, the limiter flags can be read straight after the press, before the
		// wait lets the check finish.
		host.settle = 0f;
		Do( "press key0" );
		Assert.True( gm.btn.top_limiter && gm.btn.bottom_limiter );
		Do( "wait 1" );
		Assert.False( gm.btn.top_limiter || gm.btn.bottom_limiter );
		Do( "press key0\npress key1\npress key1\npress key1\nwait 3" );
		Assert.Equal( ( "item_trunk_01", "It opened." ), ( gm.up_screen.now_up, Text ) );
		Assert.False( Shown( ( (Manager07)gm ).st07_input_obj ) );
	}

	[Fact]
	public void TenkeyLock_WrongCodeTellsSoThenOpens() {
		Start( "Stage04", System.IO.File.ReadAllText( "routes/Stage04.input" ) );
		// Four presses of key2 enter a wrong four-digit code; the next four presses enter the code
		// the stage accepts.
		Do( "press back\npress key2\npress key2\npress key2\npress key2" );
		Assert.Equal( "Wrong.", Text );
		Do( "press key2\npress key5\npress key8\npress key0" );
		Assert.Equal( ( 1, "The gate opens." ), ( gm.clear_flg, Text ) );
	}

	[Fact]
	public void SoftKeyboard_WrongWordTellsSoThenOpens() {
		// Appends a text line and places the lock object on screen 0, so the test can tap it.
		Start( "Stage03", System.IO.File.ReadAllText( "routes/Stage03.input" ) + "\nline Stage 20 x\nobject Sc02_Lock_Open on screen 0" );
		Manager03 m = (Manager03)gm;
		SoftKeyboard keys = m.st03_input_obj_02.GetComponent<SoftKeyboard>();
		Do( "press back\ntap Sc02_Lock_Open\npress kA\npress kOK" );
		Assert.Equal( "Wrong.", Text );
		Assert.False( Shown( m.st03_input_obj_02 ) );
		// After a wrong word the keyboard closes and its label is back to the initial text.
		Assert.Equal( "----", keys.input_label.text );
		Do( "tap Sc02_Lock_Open\npress kC\npress kA\npress kF\npress kE\npress kOK" );
		Assert.Equal( ( "Sc02_Post", "It opened." ), ( gm.up_screen.now_up, Text ) );
	}

	// ---- the toggle locks' rules ----

	public static TheoryData<Type> toggles = new TheoryData<Type> { typeof( St01_Input ), typeof( St02_Input ), typeof( St05_Input ), typeof( St07_Input ) };

	MonoBehaviour Toggle( Type t, params (string, object)[] values ) =>
		(MonoBehaviour)GetType().GetMethod( nameof( Lock ), BindingFlags.Instance | BindingFlags.NonPublic ).MakeGenericMethod( t ).Invoke( this, new object[]{ values } );

	[Theory]
	[MemberData( nameof( toggles ) )]
	public void Toggle_WrapsResetsAndChecks( Type t ) {
		GameObject[] objs = Objs( 2 );
		// With input_max 3, each slot cycles through 0, 1, 2. Three presses on slot 0 wrap it back
		// to 0, and one press on slot 1 makes it 1, giving {0, 1}.
		MonoBehaviour c = Toggle( t, ( "input_objs", objs ), ( "input_max", 3 ), ( "answer_text", "20" ) );
		Call( c, "ToggleInput", 0 );
		Call( c, "ToggleInput", 0 );
		Call( c, "ToggleInput", 0 );
		Call( c, "ToggleInput", 1 );
		// input_num is an auto-property, so its value is read through the compiler's backing
		// field.
		Assert.Equal( new[]{ 0, 1 }, (int[])Field( t, "<input_num>k__BackingField" ).GetValue( c ) );
		// 101 resets every slot to 0. A check with 100 then compares "00" with "20", which fires
		// faild.
		Call( c, "ToggleInput", 101 );
		Assert.Equal( new[]{ 0, 0 }, (int[])Field( t, "<input_num>k__BackingField" ).GetValue( c ) );
		Call( c, "ToggleInput", 100 );
		Assert.Equal( new[]{ "faild" }, heard );
		Call( c, "ToggleInput", 0 );
		Call( c, "ToggleInput", 0 );
		// Two presses make slot 0 equal to 2, so "20" matches and fires clear. The second check
		// fires nothing more, and the objects' colliders are disabled.
		Call( c, "ToggleInput", 100 );
		Call( c, "ToggleInput", 100 );
		Assert.Equal( new[]{ "faild", "clear" }, heard );
		Assert.False( objs[0].GetComponent<Collider>().enabled || objs[1].GetComponent<Collider>().enabled );
	}

	[Theory]
	[MemberData( nameof( toggles ) )]
	public void Toggle_AutocheckAndItsLooks( Type t ) {
		GameObject[] objs = Objs( 1 );
		Vector3[] places = { new Vector3( 0, 0, 0 ), new Vector3( 5, 6, 7 ) };
		// With input_max 2, answer "1" and autocheck, a single press on slot 0 makes the input "1"
		// and fires clear without a 100 press.
		MonoBehaviour c = Toggle( t, ( "input_objs", objs ), ( "input_max", 2 ), ( "answer_text", "1" ), ( "autocheck", true ), ( "change_transform", places ) );
		objs[0].transform.localPosition = new Vector3( 1, 2, 3 );
		Field( t, "mode" ).SetValue( c, Enum.Parse( Field( t, "mode" ).FieldType, "Position" ) );
		Call( c, "ToggleInput", 0 );
		Assert.Equal( new[]{ "clear" }, heard );
		// In Position mode, St05_Input changes only y, taking 6 from places[1] while keeping x 1
		// and z 3. The other classes take the whole vector.
		Vector3 expected = t == typeof( St05_Input ) ? new Vector3( 1, 6, 3 ) : places[1];
		Assert.Equal( expected, objs[0].transform.localPosition );

		// The slot is at state 1; two presses wrap it 1→0→1, so each later mode is checked at
		// index 1 of its table.
		Field( t, "mode" ).SetValue( c, Enum.Parse( Field( t, "mode" ).FieldType, "Rotation" ) );
		Call( c, "ToggleInput", 0 );
		Call( c, "ToggleInput", 0 );
		Assert.Equal( places[1], objs[0].transform.localEulerAngles );
		Field( t, "mode" ).SetValue( c, Enum.Parse( Field( t, "mode" ).FieldType, "Color" ) );
		Field( t, "change_color" ).SetValue( c, new[]{ Color.white, new Color( 1, 0, 0 ) } );
		Call( c, "ToggleInput", 0 );
		Call( c, "ToggleInput", 0 );
		Assert.Equal( new Color( 1, 0, 0 ), objs[0].GetComponent<SpriteRenderer>().color );
		Field( t, "mode" ).SetValue( c, Enum.Parse( Field( t, "mode" ).FieldType, "Sprite" ) );
		Call( c, "ToggleInput", 0 );
		Call( c, "ToggleInput", 0 );
		Assert.Same( objs[0].GetComponent<SpriteController>().sprites[1], objs[0].GetComponent<SpriteRenderer>().sprite );
	}

	// ---- the tenkey lock's rules ----

	[Fact]
	public void Tenkey_TakesDigitsUpToItsMaxAndShowsThem() {
		// input_max 3 drops the fourth digit, so only display_num[0..2] light up and no event
		// fires before a check.
		St04_Input c = Lock<St04_Input>( ( "input_max", 3 ), ( "answer_text", "123" ) );
		foreach( int n in new[]{ 1, 2, 3, 4 } ) {
			c.TenkeyInput( n );
		}
		Assert.Equal( ( "123", 3 ), ( c.input_text, c.input_cnt ) );
		Assert.True( c.display_num[2].GetComponent<SpriteRenderer>().enabled );
		Assert.False( c.display_num[3].GetComponent<SpriteRenderer>().enabled );
		Assert.Empty( heard );
		c.TenkeyInput( 100 );
		Assert.Equal( new[]{ "clear" }, heard );
		c.TenkeyInput( 101 );
		// 101 empties the input and the count and turns off the digit displays.
		Assert.Equal( ( "", 0 ), ( c.input_text, c.input_cnt ) );
		Assert.False( c.display_num[0].GetComponent<SpriteRenderer>().enabled );
		c.TenkeyInput( 9 );
		c.TenkeyInput( 100 );
		// "9" against "123" fails, and faild is recorded after the earlier clear.
		Assert.Equal( ( "9", "faild" ), ( c.input_text, heard[1] ) );
	}

	[Fact]
	public void Tenkey_AutocheckResetsAWrongCodeBeforeFaild() {
		St04_Input c = Lock<St04_Input>( ( "input_max", 2 ), ( "answer_text", "12" ), ( "autocheck", true ) );
		( (UnityEvent)Field( typeof( St04_Input ), "faild" ).GetValue( c ) ).AddListener( () => heard.Add( "at " + c.input_cnt ) );
		// "21" completes the two digits and is checked at once as wrong. "12" then clears.
		c.TenkeyInput( 2 );
		c.TenkeyInput( 1 );
		Assert.Equal( new[]{ "faild", "at 0" }, heard );
		c.TenkeyInput( 1 );
		c.TenkeyInput( 2 );
		Assert.Equal( "clear", heard[^1] );
	}

	// ---- the soft keyboards' rules ----

	[Theory]
	[InlineData( typeof( SoftKeyboard ), "input_03" )]
	[InlineData( typeof( SoftKeyboard2 ), "btn_tap" )]
	public void Keyboard_JoinsTrimmedKeysAndChecks( Type t, string sound ) {
		// answer_text holds several accepted words, and "YES" matches the second one. The label
		// starts at init_text.
		MonoBehaviour c = Toggle( t, ( "init_text", "????" ), ( "answer_text", new[]{ "NO", "YES" } ), ( "reset_flg", true ) );
		UILabel label = (UILabel)Field( t, "input_label" ).GetValue( c );
		Assert.Equal( "????", label.text );
		// The inputs end in a newline, a full-width space and a space; the label shows them
		// trimmed and joined, giving "Y" and then "YES".
		Call( c, "TextInput", "Y\n" );
		Assert.Equal( "Y", label.text );
		Call( c, "TextInput", "E　" );
		Call( c, "TextInput", "S " );
		// Each keyboard class plays its own key sound, passed in by the InlineData.
		Assert.True( Sounded( sound ) );
		Call( c, "TextCheck" );
		Assert.Equal( new[]{ "clear" }, heard );
		Call( c, "TextInput", "X" );
		Call( c, "TextCheck" );
		// With reset_flg on, a failed check puts init_text back on the label.
		Assert.Equal( ( "faild", "????" ), ( heard[1], label.text ) );
		Field( t, "reset_flg" ).SetValue( c, false );
		// With reset_flg off, the label keeps the entered "X" after the failed check.
		Call( c, "TextInput", "X" );
		Call( c, "TextCheck" );
		Assert.Equal( "X", label.text );
	}
}
