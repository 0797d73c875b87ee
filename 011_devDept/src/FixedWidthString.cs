using System;

/// <summary>
/// Fixed-width string padded with blanks
/// </summary>
internal sealed class FixedWidthString 
{
	#region Variables

	/// <summary>
	/// To contain the variable chain
	/// </summary>
	private char[] fArrChaine 
	{
		get; set; 
	} = new char[0];

	#endregion

	#region Constructor

	/// <summary>
	/// Constructor of the class (takes a number and makes a blank string of that length)
	/// </summary>
	/// <param name="pLength">Number which must represent the length of the string</param>
	public FixedWidthString(int pLength) 
	{
		// A negative length is clamped to zero, so the instance holds an empty array rather than
		// throwing.
		if (pLength < 0)
			pLength = 0;

		this.fArrChaine = new char[pLength];
		for (int index = 0; (index < this.fArrChaine.Length); index++) 
		{
			// Every position starts as a blank, which is the padding all comparisons and trims
			// rely on.
			this.fArrChaine[index] = ' ';
		}
	}

	/// <summary>
	/// Constructor of the class (takes a char-Array and assigns it to the string)
	/// </summary>
	/// <param name="pTabChar">Char-Table</param>
	/// <param name="copyArray">True if the backing data array needs to be copied</param>
	public FixedWidthString(char[] pTabChar, bool copyArray) 
	{
		// A null array leaves the empty default array in place instead of throwing.
		if (pTabChar != null) 
		{
			if (copyArray)
			{
				this.fArrChaine = new char[pTabChar.Length];
				Array.Copy(pTabChar, this.fArrChaine, this.fArrChaine.Length);
			}
			else
			{
				// Without a copy the instance shares the caller's array, so later edits on either
				// side are seen by both.
				this.fArrChaine = pTabChar;
			}
		}
	}

	/// <summary>
	/// Constructor of the class (takes a String and assigns it to the string)
	/// </summary>
	/// <param name="pStr">String</param>
	public FixedWidthString(string pStr) : this(pStr.ToCharArray(), false) 
	{
	}
	
	/// <summary>
	/// Constructor of a fixed-width string containing a given string 
	/// </summary>
	/// <param name="pStr">String</param>
	/// <param name="pLength">Length</param>
	public FixedWidthString(string pStr, int pLength) : this(pLength) 
	{
		// Text longer than pLength is cut to pLength characters; shorter text leaves the blank
		// padding after it.
		this.Overwrite(pStr);
	}

	#endregion

	#region Getter & Setter  

	/// <summary>
	/// Returns the backing array itself, so writes through it change this instance.
	/// </summary>
	public char[] GetChars() 
	{
		return this.fArrChaine;
	}

	/// <summary>
	///Get the length of the string
	/// </summary>
	/// <returns>the length of the string</returns>
	public int Length() 
	{
		return this.fArrChaine.Length;
	}

	/// <summary>
	/// To put a char-array in the string between indice pBegin and pEnd
	/// </summary>
	/// <param name="pBegin">Initial indice</param>
	/// <param name="pEnd">Last indice</param>
	/// <param name="pChaine">Chain to insert</param>
	public void Overwrite(int pBegin, int pEnd, char[] pChaine) 
	{
		// Indices are 1-based and pEnd is inclusive; pEnd is clamped to the length, but pBegin is
		// not checked.
		if (pEnd > this.Length())
			pEnd = this.Length();

		//calculate the length of the copy
		int tmplength = pEnd - pBegin + 1;
		// The copy length is the smaller of the target span and the source, so a short source
		// leaves the rest of the span unchanged. Example: span 3 to 7 is 5 chars, source "ab"
		// copies 2.
		tmplength = System.Math.Min(tmplength, pChaine.Length);

		// Converts the 1-based start to the 0-based index that Array.Copy needs.
		pBegin--;

		Array.Copy(pChaine, 0, this.fArrChaine, pBegin, tmplength);
	}

	/// <summary>
	/// To put a char-array in the string starting at indice pBegin and finishing at the end of the string
	/// </summary>
	/// <param name="pBegin">Initial indice</param>
	/// <param name="pChaine">Chain to insert</param>
	public void Overwrite(int pBegin, char[] pChaine) 
	{
		// Overwriting from pBegin runs to the end of the string, truncating any longer input.
		this.Overwrite(pBegin, this.Length(), pChaine);
	}

	/// <summary>
	/// To put a char-array in the string starting at the beginning
	/// </summary>
	/// <param name="pChaine">Chain to insert</param>
	public void Overwrite(char[] pChaine) 
	{
		// Position 1 is the first character in this 1-based scheme.
		this.Overwrite(1, pChaine);
	}

	/// <summary>
	/// To put a string in the string between indice pBegin and pEnd
	/// </summary>
	/// <param name="pBegin">Initial indice</param>
	/// <param name="pEnd">Last indice</param>
	/// <param name="pChaine">Chain to insert</param>
	public void Overwrite(int pBegin, int pEnd, string pChaine) 
	{
		
		this.Overwrite(pBegin, pEnd, pChaine.ToCharArray());
	}

	/// <summary>
	/// To put a string in the string starting at indice pBegin and finishing at the end of the string
	/// </summary>
	/// <param name="pBegin">Initial indice</param>
	/// <param name="pChaine">Chain to insert</param>
	public void Overwrite(int pBegin, string pChaine) 
	{
		this.Overwrite(pBegin, pChaine.ToCharArray());
	}

	/// <summary>
	/// To put a string in the string starting at the beginning
	/// </summary>
	/// <param name="pChaine">Chain to insert</param>
	public void Overwrite(string pChaine) 
	{
		this.Overwrite(pChaine.ToCharArray());
	}

	/// <summary>
	/// Set a new Value in the string
	/// </summary>
	/// <param name="pChaine">Chain to insert</param>
	public void Assign(char[] pChaine) 
	{
		// Clearing first matters: Overwrite only writes the source length, so a shorter new value
		// would otherwise keep old trailing characters.
		this.Clear();
		this.Overwrite(pChaine);
	}

	/// <summary>
	/// Set a new Value in the string (takes a fixed-width string in parameter)
	/// </summary>
	/// <param name="pChaine">Chain to insert</param>
	public void Assign(FixedWidthString pChaine) 
	{
		this.Assign(pChaine.GetChars());
	}

	/// <summary>
	/// Set a new Value in the string (takes a string in parameter)
	/// </summary>
	/// <param name="pChaine">Chain to insert</param>
	public void Assign(string pChaine) 
	{
		this.Assign(pChaine.ToCharArray());
	}

	/// <summary>
	/// To take a portion of the string between indices pBegin and pEnd
	/// </summary>
	/// <param name="pBegin">Initial indice</param>
	/// <param name="pEnd">Last indice</param>
	/// <returns>A portion of the string</returns>
	public FixedWidthString Substring(int pBegin, int pEnd) 
	{
		// Both bounds are 1-based and inclusive. Example: Substring(2, 4) on "abcdef" gives "bcd",
		// length 3.
		int tmplength = pEnd - pBegin + 1;
		FixedWidthString tmpFixedLen = new FixedWidthString(tmplength);

		// Converts the 1-based start to the 0-based source index.
		pBegin--;
		Array.Copy(this.fArrChaine, pBegin, tmpFixedLen.GetChars(), 0, tmplength);//begin pBegin, end pEnd
		return tmpFixedLen;
	}

	public FixedWidthString Substring(int pBegin) 
	{

		// Takes from pBegin through the last character.
		return this.Substring(pBegin, this.Length());
	}

	#endregion

	#region Methods

	/// <summary>
	/// To switch the string to upper
	/// </summary>
	public void ToUpperInPlace() 
	{
		for (int i = 0; i < this.fArrChaine.Length; i++) 
		{
			this.fArrChaine[i] = Char.ToUpper(this.fArrChaine[i]);
		} 
	}

	/// <summary>
	/// To switch the string to lower
	/// </summary>
	public void ToLowerInPlace() 
	{
		for (int i = 0; i < this.fArrChaine.Length; i++) 
		{
			this.fArrChaine[i] = Char.ToLower(this.fArrChaine[i]);
		}
	}

	/// <summary>
	/// To reset the Table of Car
	/// </summary>
	public void Clear() 
	{ 
		for (int i = 0; i < this.fArrChaine.Length; i++) 
		{
			this.fArrChaine[i] = ' ';
		}
	}

	/// <summary>
	/// To empty the chain between indice pBegin and pEnd
	/// </summary>
	/// <param name="pBegin">Initial indice</param>
	/// <param name="pEnd">Last indice</param>
	public void Clear(int pBegin, int pEnd) 
	{
		// pBegin becomes 0-based while pEnd stays an exclusive 0-based limit, so the cleared
		// 1-based range is pBegin to pEnd inclusive.
		pBegin--;
		int tmpEnd = Math.Min(pEnd, this.fArrChaine.Length);
		for (int i = pBegin; i < tmpEnd; i++) 
		{
			this.fArrChaine[i] = ' ';
		}
	}

	/// <summary>
	/// To empty the chain between the beginning and indice pEnd
	/// </summary>
	/// <param name="pEnd">Last indice</param>
	public void Clear(int pEnd) 
	{ 
		// Passes pEnd, so with Clear(int, int) treating its end as exclusive, positions 1 to
		// pEnd are blanked. Example: Clear(2) blanks the first 2 characters.
		this.Clear(1, pEnd);
	}

	/// <summary>
	/// To convert the chain in an integer IF THE CHAIN IS COMPOSED OF NUMBERS
	/// </summary>
	/// <returns>The number contained in the chain, 0 if the chain is blank</returns>
	public int ToInt() 
	{
		// A blank string maps to 0 instead of a parse failure.
		if (this.TrimmedLength() == 0)
			return 0;
		// Parses the whole array including padding.
		return Convert.ToInt32(new string(this.fArrChaine));
	}

	/// <summary>
	/// To convert the fixed-width string in a string without trailing blanks
	/// </summary>
	/// <returns>Equivalent String</returns>
	public string ToTrimmedString() 
	{
		string tmp;
		tmp = new string(this.fArrChaine);
		// Only trailing blanks are removed; leading blanks stay.
		tmp = tmp.TrimEnd(' ');
		return tmp;
	}

	/// <summary>
	/// To left adjust a string
	/// </summary>
	public void TrimLeft() 
	{
		int i, cpt;
		cpt = 0;
		for(i=0; i<this.fArrChaine.Length; i++) 
		{
			if (this.fArrChaine[i] != ' ')
				break;
			cpt++;
		}
		// Nothing to shift when the first character is not blank.
		if (cpt == 0)
			return;
		// i is the count of characters kept after removing cpt leading blanks; the freed tail is
		// refilled with blanks so the length is unchanged.
		i = this.fArrChaine.Length - cpt;
		for(int j=0; j<this.fArrChaine.Length; j++) 
		{
			if (j < i) 
			{
				this.fArrChaine[j] = this.fArrChaine[cpt+j];
			} 
			else 
			{
				this.fArrChaine[j] = ' ';
			}
		}
	}

	/// <summary>
	/// To right adjust a string
	/// </summary>
	public void TrimRight() 
	{
		// Right adjustment reuses TrimLeft on the reversed array, so trailing blanks move to the
		// front.
		Array.Reverse(this.fArrChaine);

		this.TrimLeft();

		Array.Reverse(this.fArrChaine);
	}

	/// <summary>
	/// To return the length of the string without trailing blanks
	/// </summary>
	/// <returns>The length without trailing blanks</returns>
	public int TrimmedLength() 
	{
		int tmp = this.fArrChaine.Length;
		char voi = ' ';
		for (int i = this.fArrChaine.Length-1; i > -1; i--) 
		{
			if (this.fArrChaine[i] != voi) 
			{
				break;
			}
			// Counts down over trailing blanks only; an all-blank string gives 0.
			tmp--;
		}
		return tmp;
	}

    #endregion

    #region Operators

    /// <summary>
    /// To use the operator '+'
    /// </summary>
    /// <param name="a">FixedWidthString</param>
    /// <param name="b">FixedWidthString</param>
    /// <returns>The concatenation of two strings</returns>
    public static FixedWidthString operator + (FixedWidthString a, FixedWidthString b)
    {
        return (Concat(a.GetChars(), b.GetChars()));
    }

    /// <summary>
    /// To use the operator '+'
    /// </summary>
    /// <param name="a">String</param>
    /// <param name="b">FixedWidthString</param>
    /// <returns>The concatenation of a string and a fixed-width string</returns>
    public static FixedWidthString operator + (string a, FixedWidthString b)
    {
        return (Concat(a.ToCharArray(), b.GetChars()));
    }

    /// <summary>
    /// To use the operator '+'
    /// </summary>
    /// <param name="a">FixedWidthString</param>
    /// <param name="b">String</param>
    /// <returns>The concatenation of a fixed-width string and a string</returns>
    public static FixedWidthString operator + (FixedWidthString a, string b)
    {
        return (Concat(a.GetChars(), b.ToCharArray()));
    }

    /// <summary>
    /// Concatenation of two char arrays
    /// </summary>
    /// <param name="firstHalf"></param>
    /// <param name="lastHalf"></param>
    /// <returns></returns>
    public static FixedWidthString Concat(char[] firstHalf, char[] lastHalf)
    {
        // The result length is the sum of both lengths; padding in either part is kept.
        FixedWidthString result = new FixedWidthString(firstHalf.Length + lastHalf.Length);
        Array.Copy(firstHalf, result.GetChars(), firstHalf.Length);
        Array.Copy(lastHalf, 0, result.GetChars(), firstHalf.Length, lastHalf.Length);
        return result;
    }

    /// <summary>
    /// To use the operator '=='
    /// </summary>
    /// <param name="a">FixedWidthString</param>
    /// <param name="b">FixedWidthString</param>
    /// <returns>If the two strings are equal, true ; otherwise false</returns>
    public static bool operator== (FixedWidthString a, FixedWidthString b)
    {
        return (PaddedEquals(a.GetChars(), b.GetChars()));
    }

    /// <summary>
    /// To use the operator '=='
    /// </summary>
    /// <param name="a">String</param>
    /// <param name="b">FixedWidthString</param>
    /// <returns>If a string and a fixed-width string are equal, true ; otherwise false</returns>
    public static bool operator== (string a, FixedWidthString b)
    {
        return (PaddedEquals(a.ToCharArray(), b.GetChars()));
    }

    /// <summary>
    /// To use the operator '=='
    /// </summary>
    /// <param name="a">FixedWidthString</param>
    /// <param name="b">String</param>
    /// <returns>If a fixed-width string and a string are equal, true ; otherwise false</returns>
    public static bool operator== (FixedWidthString a, string b)
    {
        return (PaddedEquals(a.GetChars(), b.ToCharArray()));
    }

    /// <summary>
    /// To use the operator '!='
    /// </summary>
    /// <param name="a">FixedWidthString</param>
    /// <param name="b">FixedWidthString</param>
    /// <returns>If the two strings are different, true ; otherwise false</returns>
    public static bool operator!= (FixedWidthString a, FixedWidthString b)
    {
        return (!PaddedEquals(a.GetChars(), b.GetChars()));
    }

    /// <summary>
    /// To use the operator '!='
    /// </summary>
    /// <param name="a">String</param>
    /// <param name="b">FixedWidthString</param>
    /// <returns>If a string and a fixed-width string are different, true ; otherwise false</returns>
    public static bool operator!= (string a, FixedWidthString b)
    {
        return (!PaddedEquals(a.ToCharArray(), b.GetChars()));
    }

    /// <summary>
    /// To use the operator '!='
    /// </summary>
    /// <param name="a">FixedWidthString</param>
    /// <param name="b">String</param>
    /// <returns>If a fixed-width string and a string are different, true ; otherwise false</returns>
    public static bool operator!= (FixedWidthString a, string b)
    {
        return (!PaddedEquals(a.GetChars(), b.ToCharArray()));
    }

    /// <summary>
    /// To compare two char arrays padded with blanks to the same length
    /// </summary>
    /// <param name="firstArray"></param>
    /// <param name="secondArray"></param>
    /// <returns></returns>
    public static bool PaddedEquals(char[] firstArray, char[] secondArray)
    {
        int j;
        char[] firstArrayInternal;
        int np;

        // The shorter array is blank-padded to the longer length, so "ab" equals "ab  ".
        np = Math.Max(firstArray.Length, secondArray.Length);
        firstArrayInternal = alignCharacterArray(firstArray, np);
        char[] secondArrayInternal = alignCharacterArray(secondArray, np);
        // After alignment both lengths are np, so this branch is not taken.
        if (firstArrayInternal.Length != secondArrayInternal.Length)
        {
            return false;
        }
        else
        {
            bool result = true;
            for (j = 0; (j < firstArrayInternal.Length); j++)
            {
                if (firstArrayInternal[j] != secondArrayInternal[j])
                {
                    result = false;
                    break;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// To check if the object is equal to the current one
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        FixedWidthString secondHalfInternal = obj as FixedWidthString;
        if ((Object)secondHalfInternal == null)
        {
            return false;
        }
        else
        {
            // Uses the same padded comparison as ==, so trailing blanks do not affect equality.
            return PaddedEquals(secondHalfInternal.GetChars(), GetChars());
        }
    }

    /// <summary>
    /// Hashcode of the instance
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode()
    {
        // Trailing blanks are ignored, so padded-equal strings share a hash code.
        return this.ToTrimmedString().GetHashCode();
    }

    /// <summary>
    /// To validate if an element is greater than another one
    /// </summary>
    /// <param name="a">FixedWidthString</param>
    /// <param name="b">FixedWidthString</param>
    /// <returns>If the first is greater than the second one, true ; otherwise false</returns>
    public static bool operator> (FixedWidthString a, FixedWidthString b)
    {
        return (IsGreater(a.GetChars(), b.GetChars()));
    }

    /// <summary>
    /// To validate if an element is greater than another one
    /// </summary>
    /// <param name="a">String</param>
    /// <param name="b">FixedWidthString</param>
    /// <returns>If the first is greater than the second one, true ; otherwise false</returns>
    public static bool operator> (string a, FixedWidthString b)
    {
        return (IsGreater(a.ToCharArray(), b.GetChars()));
    }

    /// <summary>
    /// To validate if an element is greater than another one
    /// </summary>
    /// <param name="a">FixedWidthString</param>
    /// <param name="b">String</param>
    /// <returns>If the first is greater than the second one, true ; otherwise false</returns>
    public static bool operator> (FixedWidthString a, string b)
    {
        return (IsGreater(a.GetChars(), b.ToCharArray()));
    }

    /// <summary>
    /// To validate if an element is greater or equal to another one
    /// </summary>
    /// <param name="a">FixedWidthString</param>
    /// <param name="b">FixedWidthString</param>
    /// <returns>If the first is greater or equal to the second one, true ; otherwise false</returns>
    public static bool operator>= (FixedWidthString a, FixedWidthString b)
    {
        // True when padded-equal or greater.
        return ((PaddedEquals(a.GetChars(), b.GetChars())) || (IsGreater(a.GetChars(), b.GetChars())));
    }

    /// <summary>
    /// To validate if an element is greater or equal to another one
    /// </summary>
    /// <param name="a">String</param>
    /// <param name="b">FixedWidthString</param>
    /// <returns>If the first is greater or equal to the second one, true ; otherwise false</returns>
    public static bool operator>= (string a, FixedWidthString b)
    {
        return ((PaddedEquals(a.ToCharArray(), b.GetChars())) || (IsGreater(a.ToCharArray(), b.GetChars())));
    }

    /// <summary>
    /// To validate if an element is greater or equal to another one
    /// </summary>
    /// <param name="a">FixedWidthString</param>
    /// <param name="b">String</param>
    /// <returns>If the first is greater or equal to the second one, true ; otherwise false</returns>
    public static bool operator>= (FixedWidthString a, string b)
    {
        return ((PaddedEquals(a.GetChars(), b.ToCharArray())) || (IsGreater(a.GetChars(), b.ToCharArray())));
    }

    /// <summary>
    /// To validate if an element is greater than another one
    /// </summary>
    /// <param name="firstElement"></param>
    /// <param name="secondElement"></param>
    /// <returns></returns>
    public static bool IsGreater(char[] firstElement, char[] secondElement)
    {
        int j;
        int np;
        char[] firstEl, secondEl;
        bool result;

        // Comparison is ordinal by char code after blank padding, so "a" compared with "a " is
        // neither greater nor less.
        np = Math.Max(firstElement.Length, secondElement.Length);
        firstEl = alignCharacterArray(firstElement, np);
        secondEl = alignCharacterArray(secondElement, np);
        result = false;
        for (j = 0; (j < firstEl.Length); j++)
        {
            if (firstEl[j] != secondEl[j])
            {
                // The first differing position decides; equal arrays leave result false.
                if (firstEl[j] > secondEl[j])
                {
                    result = true;
                    break;
                }
                else
                {
                    if (firstEl[j] < secondEl[j])
                    {
                        result = false;
                        break;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// To use the operator '&lt;'
    /// </summary>
    /// <param name="a">FixedWidthString</param>
    /// <param name="b">FixedWidthString</param>
    /// <returns>If the first string is smaller than the second one, true ; otherwise false</returns>
    public static bool operator< (FixedWidthString a, FixedWidthString b)
    {
        return (IsLess(a.GetChars(), b.GetChars()));
    }

    /// <summary>
    /// To use the operator '&lt;'
    /// </summary>
    /// <param name="a">String</param>
    /// <param name="b">FixedWidthString</param>
    /// <returns>if the string is smaller than the fixed-width string, true ; otherwise false</returns>
    public static bool operator< (string a, FixedWidthString b)
    {
        return (IsLess(a.ToCharArray(), b.GetChars()));
    }

    /// <summary>
    /// To use the operator '&lt;'
    /// </summary>
    /// <param name="a">FixedWidthString</param>
    /// <param name="b">String</param>
    /// <returns>if the fixed-width string is smaller than the string, true ; otherwise false</returns>
    public static bool operator< (FixedWidthString a, string b)
    {
        return (IsLess(a.GetChars(), b.ToCharArray()));
    }

    /// <summary>
    /// To use the operator '&lt;='
    /// </summary>
    /// <param name="a">FixedWidthString</param>
    /// <param name="b">FixedWidthString</param>
    /// <returns>If the first string is smaller or equal to the second string, true ; otherwise false</returns>
    public static bool operator<= (FixedWidthString a, FixedWidthString b)
    {
        // True when padded-equal or less.
        return ((PaddedEquals(a.GetChars(), b.GetChars())) || (IsLess(a.GetChars(), b.GetChars())));
    }

    /// <summary>
    /// To use the operator '&lt;='
    /// </summary>
    /// <param name="a">String</param>
    /// <param name="b">FixedWidthString</param>
    /// <returns>If the string is smaller or equal to the fixed-width string, true ; otherwise false</returns>
    public static bool operator<= (string a, FixedWidthString b)
    {
        return ((PaddedEquals(a.ToCharArray(), b.GetChars())) || (IsLess(a.ToCharArray(), b.GetChars())));
    }

    /// <summary>
    /// To use the operator '&lt;='
    /// </summary>
    /// <param name="a">FixedWidthString</param>
    /// <param name="b">String</param>
    /// <returns>If the fixed-width string is smaller or equal to the string, true ; otherwise false</returns>
    public static bool operator<= (FixedWidthString a, string b)
    {
        return ((PaddedEquals(a.GetChars(), b.ToCharArray())) || (IsLess(a.GetChars(), b.ToCharArray())));
    }

    /// <summary>
    /// To validate if an element is smaller than another one
    /// </summary>
    /// <param name="firstArray"></param>
    /// <param name="secondArray"></param>
    /// <returns></returns>
    public static bool IsLess(char[] firstArray, char[] secondArray)
    {
        int j;
        char[] firstArrayInternal, secondArrayInternal;
        bool result;
        // Padding to the longer length makes a shorter string compare as if followed by blanks.
        int np = Math.Max(firstArray.Length, secondArray.Length);
        firstArrayInternal = alignCharacterArray(firstArray, np);
        secondArrayInternal = alignCharacterArray(secondArray, np);
        result = false;
        for (j = 0; (j < firstArrayInternal.Length); j++)
        {
            if (firstArrayInternal[j] != secondArrayInternal[j])
            {
                if (firstArrayInternal[j] < secondArrayInternal[j])
                {
                    result = true;
                    break;
                }
                else
                {
                    if (firstArrayInternal[j] > secondArrayInternal[j])
                    {
                        result = false;
                        break;
                    }

                }

            }
        }
        return result;
    }

    /// <summary>
    /// Method aligning the array of chars to a certain length
    /// </summary>
    /// <param name="brut"></param>
    /// <param name="tampon"></param>
    /// <returns></returns>
    private static char[] alignCharacterArray(char[] brut, int tampon)
    {
        char[] internalResult;
        int j;

        // Arrays already of the target length are returned as is, not copied.
        if (brut.Length == tampon) { return brut; }
        else
        {
            internalResult = new char[tampon];
            // When brut is longer than tampon, it is truncated to tampon characters.
            int min = Math.Min(brut.Length, tampon);
            for (j = 0; j < min; j++)
            {
                internalResult[j] = brut[j];
            }

            for (j = min; j < internalResult.Length; j++)
            {
                internalResult[j] = ' ';
            }
            return internalResult;
        }
    }
    /// <summary>
    /// Implicit cast from string
    /// </summary>
    /// <param name="chaine"></param>
    public static implicit operator FixedWidthString(string chaine)
    {
        // Any string converts implicitly, so string arguments reach the FixedWidthString
        // overloads.
        return new FixedWidthString(chaine);
    }

	#endregion

	#region Inherited methods
	/// <summary>
	/// Returns the full array, trailing blanks included, unlike ToTrimmedString.
	/// </summary>
	public override string ToString() 
	{
		return new string(this.fArrChaine);
	}
	#endregion
}
