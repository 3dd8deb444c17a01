namespace Melradex.Software.Cad.ComponentManager
{
	using System.Collections;

	/// <summary>
	/// 
	/// </summary>
	public class NaturalStringComparer : IComparer
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NaturalStringComparer" /> class.
		/// </summary>
		public NaturalStringComparer()
		{
		 // empty
		}

		/// <summary>
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public int Compare(object x, object y)
		{
			// Anything that is not a string is handled like null, so it sorts first.
			return NaturalCompare(x as string, y as string);
		}

		/// <summary>
		/// Compares the two strings in a natural way.
		/// </summary>
		/// <param name="string1">The string1.</param>
		/// <param name="string2">The string2.</param>
		/// <returns>-1, 0, or +1 if string1 is less than, equal to, or greater than string2</returns>
		public static int NaturalCompare(string string1, string string2)
		{
			if (string.IsNullOrEmpty(string1) && string.IsNullOrEmpty(string2))
			{
				// If x and y are both NULL or empty, they are equal.
				return 0;
			}

			if (string.IsNullOrEmpty(string1))
			{
				// If x is NULL or empty and y is not, x is lesser.
				return -1;
			}

			if (string.IsNullOrEmpty(string2))
			{
				// If y is NULL or empty and x is not, x is greater.
				return 1;
			}

			// A string that starts with a letter or digit sorts after one that starts with another
			// character, e.g. "_a" comes before "a".
			if (char.IsLetterOrDigit(string1, 0) && !char.IsLetterOrDigit(string2, 0))
			{
				// Prioritize strings starting with letters
				return 1;
			}

			if (!char.IsLetterOrDigit(string1, 0) && char.IsLetterOrDigit(string2, 0))
			{
				return -1;
			}

			int index1 = 0;
			int index2 = 0;
			int result = 0;

			// Both indexes move together, but CompareNum may move each one past a number run of a
			// different length.
			for (; index1 < string1.Length && index2 < string2.Length; index1++, index2++)
			{
				bool isDigit1 = char.IsDigit(string1, index1);
				bool isDigit2 = char.IsDigit(string2, index2);

				if (!isDigit1 && !isDigit2) // Neither string is in a number sequence
				{
					bool isLetter1 = char.IsLetter(string1, index1);
					bool isLetter2 = char.IsLetter(string2, index2);

					// Check for case-insentitive difference
					if ((isLetter1 && isLetter2) || (!isLetter1 && !isLetter2))
					{
						if (isLetter1 && isLetter2)
						{
							// Letters are compared case-insensitively, so "abc" and "ABC" give 0
							// when nothing else differs.
							result = char.ToLower(string1[index1]).CompareTo(
								char.ToLower(string2[index2]));
						}
						else
						{
							result = string1[index1].CompareTo(string2[index2]);
						}

						if (result != 0)
						{
							return result;
						}
					}
					else
					{
						// Non-letters sort before letters
						if (!isLetter1 && isLetter2)
						{
							return -1;
						}

						if (isLetter1 && !isLetter2)
						{
							return 1;
						}
					}
				}
				else if (isDigit1 && isDigit2) // Both are in a number sequence
				{
					result = CompareNum(string1, ref index1, string2, ref index2);

					if (result != 0)
					{
						return result;
					}
				}
				else
				{
					// Where only one side has a digit at this position, the digit sorts first:
					// "a1" comes before "ab".
					if (isDigit1)
					{
						// Prioritize number sequences.
						return -1;
					}

					if (isDigit2)
					{
						return 1;
					}
				}
			}

			// If we get this far, nothing was different. All that remains is to see which string is shorter.
			if (string1.Length <= index1 && string2.Length <= index2)
			{
				return 0;
			}

			if (string1.Length <= index1)
			{
				return -1;
			}

			if (string2.Length <= index2)
			{
				return 1;
			}

			return 0; // Default
		}

		/// <summary>
		/// Compares the two strings beginning at the given indexes as the beginnings of number sequences, moving the indexes to the end of the number sequences, and returns the comparison value.
		/// </summary>
		/// <param name="string1">The string1.</param>
		/// <param name="index1">The index1.</param>
		/// <param name="string2">The string2.</param>
		/// <param name="index2">The index2.</param>
		/// <returns></returns>
		private static int CompareNum(
			string string1, ref int index1, string string2,
			ref int index2)
		{
			// First, scan past the number sequences.
			int nzStart1 = index1;
			int nzStart2 = index2;
			int end1 = index1;
			int end2 = index2;

			ScanNumEnd(string1, index1, ref end1, ref nzStart1);
			ScanNumEnd(string2, index2, ref end2, ref nzStart2);

			int startIndex1 = index1;

			// Set to the last digit, because the loop in the caller increments the index once
			// more.
			index1 = end1 - 1;

			int startIndex2 = index2;

			index2 = end2 - 1;

			// Numbers are compared by their significant length first, so "9" is less than "10" and
			// "007" equals "7" at this step.
			int numLength1 = end1 - nzStart1;
			int numLength2 = end2 - nzStart2;

			// first compare by length
			if (numLength1 < numLength2)
			{
				return -1;
			}

			if (numLength1 > numLength2)
			{
				return 1;
			}

			// if length is equal, then compare by value
			int nz1 = nzStart1;
			int nz2 = nzStart2;

			// Equal length lets a character-by-character digit comparison give numeric order.
			while (nz1 <= index1)
			{
				int result = string1[nz1].CompareTo(string2[nz2]);

				if (result != 0)
				{
					return result;
				}

				nz1++;
				nz2++;
			}

			// Now that we know the sequences are equal, we must determine if they
			// are equal for natural sorting purposes (ie. they have the same number of zeroes)

			int length1 = end1 - startIndex1;
			int length2 = end2 - startIndex2;

			// Same value written with different leading zeros: the one with more zeros sorts
			// first, so "007" comes before "7".
			if (length1 == length2)
			{
				return 0;
			}

			if (length1 > length2)
			{
				return -1; // String1 has more zeroes
			}

			return 1; // String2 has more zeroes
		}

		/// <summary>
		/// Scans from the given start to the end of a number sequence.
		/// </summary>
		/// <param name="s">The string containing the number.</param>
		/// <param name="start">Where to start.</param>
		/// <param name="end">End index.</param>
		/// <param name="nzStart">Where the non-zero part of the number starts.</param>
		private static void ScanNumEnd(string s, int start, ref int end, ref int nzStart)
		{
			nzStart = start;
			end = start;
			bool countZeros = true;

			// Stops at the end of the string. A number made only of zeros ends with nzStart equal
			// to end, giving a length of 0.
			while (char.IsDigit(s, end))
			{
				if (countZeros && s[end].Equals('0'))
				{
					nzStart++;
				}
				else
				{
					countZeros = false;
				}

				if (++end >= s.Length)
				{
					return;
				}
			}
		}
	}
}
