/*
 * Escapes, unescapes, splits and joins strings in a dotted, method-call-like text form where the
 * characters ( ) . , and backslash are special. Encode puts a backslash before each special
 * character, and Decode removes that backslash. SplitWith cuts a string on a separator but keeps
 * escape pairs whole, so each part still needs Decode. GetMethodParameters does this: it takes the
 * text between the first '(' and the last ')', splits it on commas and decodes each part.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;

namespace AddInJournalEngine {
    public class JournalParser
{
public static bool IsSpecialChar ( [MarshalAs(UnmanagedType.U2)] char cha )
{
int i = default;
char[] chars = new char[5];
chars [ 0 ] = '(';
chars [ 1 ] = ')';
chars [ 2 ] = '.';
chars [ 3 ] = ',';
chars [ 4 ] = '\\';
i = 0;
var count = chars.Length;
if ( i < count )
{
do
{
if ( cha == chars [ i ] )
{
return true;
}
i = i + 1;
}
while ( i < count );
}
return false;
}
/// <summary>
/// For example "a.b" becomes "a\.b". A backslash is escaped as well, so Decode can restore it.
/// </summary>
public static string Encode ( string str )
{
int i = default;
StringBuilder strBulid = new ();
i = 0;
if ( i < str.Length )
{
do
{
var cha = str [ i ];
if ( IsSpecialChar ( cha ) )
{
strBulid.Append ( '\\' );
}
strBulid.Append ( cha );
i = i + 1;
}
while ( i < str.Length );
}
return strBulid.ToString ( );
}
public static string Decode ( string str )
{
int i = default;
var strBulid = new StringBuilder ( );
i = 0;
if ( i < str.Length )
{
do
{
if ( str [ i ] == '\\' )
{
var j = i + 1;
// A backslash before a special character is dropped and the next character is copied instead. A
// trailing backslash, or one before an ordinary character, is kept.
if ( i < str.Length - 1 && IsSpecialChar ( str [ j ] ) )
{
i = j;
}
}
strBulid.Append ( str [ i ] );
i = i + 1;
}
while ( i < str.Length );
}
return strBulid.ToString ( );
}
public static IList<string> SplitWith ( string str, [MarshalAs(UnmanagedType.U2)] char separator )
{
int i = default;
int j = default;
int k = default;
var parts = new List<string> ( );
var chars = new char [ str.Length ];
i = 0;
k = 0;
if ( k < str.Length )
{
j = 1;
do
{
var cha = str [ k ];
chars [ i ] = cha;
i = i + 1;
// An escape pair is copied whole and skipped, so "a\,b,c" split on ',' gives "a\,b" and "c".
if ( cha.Equals ( '\\' ) && k < str.Length - 1 && str [ j ].Equals ( '\\' ) )
{
chars [ i ] = str [ j ];
i = i + 1;
k = k + 1;
j = j + 1;
}
else if ( cha.Equals ( '\\' ) && k < str.Length - 1 && str [ j ].Equals ( separator ) )
{
chars [ i ] = str [ j ];
i = i + 1;
k = k + 1;
j = j + 1;
}
else if ( cha.Equals ( separator ) )
{
// The separator was already copied into chars, so i - 1 leaves it out.
parts.Add ( new string ( chars, 0, i - 1 ) );
i = 0;
}
k = k + 1;
j = j + 1;
}
while ( k < str.Length );
}
// The last part is always added, so an empty string yields one empty part.
parts.Add ( new string ( chars, 0, i ) );
return parts;
}
public static IList<string> SplitWithDot ( string str )
{
return SplitWith ( str, '.' );
}
/// <summary>
/// Joins the items from start to end inclusive with dots and does not escape them. If start is past
/// end, the result is an empty string.
/// </summary>
public static string CombineWithDot ( IList<string> strList, int start, int end )
{
int i = default;
var str = string.Empty;
i = start;
if ( i <= end )
{
do
{
str = str + strList [ i ];
if ( i < end )
{
str = str + ".";
}
i = i + 1;
}
while ( i <= end );
}
return str;
}
/// <summary>
/// method must contain '('; for example "Foo(a,b)" gives "Foo".
/// </summary>
public static string GetMethodName ( string method )
{
var leftBracketIndex = method.IndexOf ( '(' );
return method.Substring ( 0, leftBracketIndex );
}
public static IList<string> GetMethodParameters ( string method )
{
int i = default;
var leftBracketIndex = method.IndexOf ( '(' );
var rightBracketIndex = method.LastIndexOf ( ')' );
// For "Foo()" the text between the brackets is empty, and the result is a single empty parameter.
var paras = SplitWith ( method.Substring ( leftBracketIndex + 1, rightBracketIndex - leftBracketIndex - 1 ), ',' );
i = 0;
if ( i < paras.Count )
{
do
{
paras [ i ] = Decode ( paras [ i ] );
i = i + 1;
}
while ( i < paras.Count );
}
return paras;
}
}
}
