using System;
using System.Collections.Generic;
using System.Linq;

namespace Elderen.Extensions{
	/// <summary>
	/// General purpose extensions for arrays.
	/// </summary>
	public static class ArrayExtensions
	{
		/// <summary>
		/// Checks to ensure that all elements of 2 array are identical; including size;
		/// </summary>
		/// <typeparam name="TElement">The type of the elements in the arrays</typeparam>
		/// <param name="array1">Array 1</param>
		/// <param name="array2">Array 2</param>
		/// <returns></returns>
		public static bool IsIdentical<TElement>(this TElement[] array1, TElement[] array2)
		{
			// Two null arrays count as identical; one null and one non-null do not.
			if(array1 != null || array2 != null)
			{
				if(array1 == null || array2 == null)
					return false;
				if(array1.Length != array2.Length)
					return false;
				for(int i = 0; i < array1.Length; i++)
				{
					// The static object.Equals is used, so two null elements match and value types
					// are boxed.
					if(!Equals(array1[i], array2[i]))
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Adds 2 arrays together.
		/// </summary>
		/// <typeparam name="T">Array type</typeparam>
		/// <param name="start">Initial base array to add to</param>
		/// <param name="next">Array to contact to the end of start array.</param>
		/// <returns>An array combining both sources.</returns>
		public static T[] Concat<T>(this T[] start, T[] next)
		{
			if(start == null)
				throw new ArgumentNullException("start");
			if(next == null)
				throw new ArgumentNullException("next");

			// Always returns a new array, even when next is empty.
			T[] newArray = new T[start.Length + next.Length];
			Array.Copy(start, 0, newArray, 0, start.Length);
			Array.Copy(next, 0, newArray, start.Length, next.Length);
			return newArray;
		}

		/// <summary>
		/// Adds an element to the end of an array.
		/// </summary>
		/// <typeparam name="T">Array type</typeparam>
		/// <param name="start">Array to add to</param>
		/// <param name="add">Element to add to the end of the array.</param>
		/// <returns>A new array with the start followed by the added element.</returns>
		public static T[] Add<T>(this T[] start, T add)
		{
			// A null start is treated as an empty array.
			if(start == null)
				return new T[] { add };

			T[] newArray = new T[start.Length + 1];
			if(start.Length != 0)
				Array.Copy(start, 0, newArray, 0, start.Length);
			newArray[start.Length] = add;
			return newArray;
		}

		/// <summary>
		/// Add a series of elemnts to the end of an array as a new array.
		/// </summary>
		/// <typeparam name="T">Array type</typeparam>
		/// <param name="start">Base array that serves as the target and will be used as a base for the new array.</param>
		/// <param name="add">Collection of elements to add to the end of the array as a new array.</param>
		/// <returns></returns>
		public static T[] AddRangeA<T>(this T[] start, IEnumerable<T> add)
		{
			// A null start returns the added elements as a new array, or an empty array when add
			// is also null.
			if(start == null)
			{
				if(add == null)
					return new T[0];
				return add.ToArray();
			}

			T[] newArray = null;
			if(add != null)
			{
				int startIndex = start.Length;
				// Count() may enumerate add more than once, so a one-shot sequence can yield fewer
				// items during the copy than were counted.
				if(add.Count() > 0)
				{
					newArray = new T[startIndex + add.Count()];
					if(start.Length != 0)
						Array.Copy(start, 0, newArray, 0, startIndex);
					foreach(var element in add)
					{
						newArray[startIndex] = element;
						startIndex++;
					}
				}
				else
					newArray = start;
			}
			else
				newArray = start;
			return newArray;
		}

		/// <summary>
		/// Gets the first item index for the specified element in the specified array.
		/// </summary>
		/// <typeparam name="T">Array type</typeparam>
		/// <param name="array">Array to search.</param>
		/// <param name="find">Array element to find.</param>
		/// <param name="comparer">Optional comparer to use when locating elements in the array.</param>
		/// <returns>The index of the first occurance of the element, or -1 if the element is not present in the array.</returns>
		public static int IndexOf<T>(this T[] array, T find, IEqualityComparer<T> comparer = null)
		{
			int retVal = -1;
			if(array != null && array.Length > 0)
			{
				if(comparer == null)
					comparer = EqualityComparer<T>.Default;
				for(int i = 0; i < array.Length; i++)
				{
					if(comparer.Equals(array[i], find))
					{
						retVal = i;
						break;
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Removes the value at the specified index from the array.
		/// </summary>
		/// <typeparam name="T">Array type</typeparam>
		/// <param name="array">Array to remove element from.</param>
		/// <param name="index">Position in the array of the element to remove.</param>
		/// <returns>A new array with the specified element removed.</returns>
		public static T[] RemoveAt<T>(this T[] array, int index)
		{
			// A null array throws NullReferenceException, and an empty one throws
			// OverflowException when the length goes negative.
			T[] back = new T[array.Length - 1];
			// Removing from a one-element array returns an empty array without checking index.
			if(back.Length == 0)
			{
				return back;
			}
			if(index != 0)
				Array.Copy(array, 0, back, 0, index);
			// For example, removing index 1 from [a,b,c] copies [a], then [c] at position 1,
			// giving [a,c].
			if(index < back.Length)
				Array.Copy(array, index + 1, back, index, back.Length - index);
			return back;
		}

		/// <summary>
		/// Inserts an elemnt at the specified index in the array, shifting the elements after the specified index to the right.
		/// </summary>
		/// <typeparam name="T">Array type</typeparam>
		/// <param name="array">Array to insert element into.</param>
		/// <param name="index">Destination index to insert element.</param>
		/// <param name="value">Element to insert into the array.</param>
		/// <returns>A new array with the element inserted.</returns>
		public static T[] InsertAt<T>(this T[] array, int index, T value)
		{
			// index must be between 0 and array.Length inclusive; index equal to the length
			// appends.
			T[] back = new T[array.Length + 1];
			if(index != 0)
				Array.Copy(array, 0, back, 0, index);
			back[index] = value;
			if(index < array.Length)
				Array.Copy(array, index, back, index + 1, array.Length - index);
			return back;
		}

		/// <summary>
		/// Uses copy operations to move an element from one array index to another array index.
		/// </summary>
		/// <typeparam name="T">Array type</typeparam>
		/// <param name="array">Array contain element to move.</param>
		/// <param name="fromIndex">Index in the array to move the element from.</param>
		/// <param name="toIndex">Index in the array to move the element to.</param>
		/// <returns></returns>
		public static T[] Move<T>(this T[] array, int fromIndex, int toIndex)
		{
			// Returns the same instance when nothing moves; in every other case a new array is
			// returned.
			if(toIndex == fromIndex) //no-op
				return array;

			T temp = array[fromIndex];
			T[] back = new T[array.Length];
			if(fromIndex < toIndex)
			{
				if(fromIndex != 0)
					Array.Copy(array, 0, back, 0, fromIndex);
				// Moving forward shifts the elements between the two indexes one place left:
				// moving 0 to 2 turns [a,b,c,d] into [b,c,a,d].
				Array.Copy(array, fromIndex + 1, back, fromIndex, toIndex - fromIndex);
				back[toIndex] = temp;
				// From here on toIndex marks the first element that stays in place.
				toIndex++;
				if(array.Length > toIndex)
					Array.Copy(array, toIndex, back, toIndex, array.Length - toIndex);
			}
			else
			{
				if(toIndex != 0)
					Array.Copy(array, 0, back, 0, toIndex);
				// Moving backward shifts the range one place right: moving 3 to 1 turns [a,b,c,d]
				// into [a,d,b,c].
				Array.Copy(array, toIndex, back, toIndex + 1, fromIndex - toIndex);
				back[toIndex] = temp;
				fromIndex++;
				if(array.Length > fromIndex)
					Array.Copy(array, fromIndex, back, fromIndex, array.Length - fromIndex);
			}
			return back;
		}

		/// <summary>
		/// Checks whether the array is null or has no items in it.
		/// </summary>
		/// <typeparam name="T">Type of element in the array.</typeparam>
		/// <param name="array">Array to check.</param>
		/// <returns>true when the array is null or has no elements in it; otherwise false.</returns>
		public static bool IsNullOrEmpty<T>(this T[] array)
		{
			return array == null || array.Length == 0;
		}

		/// <summary>
		/// Validates that the array is not null, and has at least one item in it.
		/// </summary>
		/// <typeparam name="T">Type of element in the array.</typeparam>
		/// <param name="array">Array to check.</param>
		/// <returns>true when the array is not null and has at least one element in it; otherwise false.</returns>
		public static bool NotNullAndNotEmpty<T>(this T[] array)
		{
			return array != null && array.Length != 0;
		}
	}
}
