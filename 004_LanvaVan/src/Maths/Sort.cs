using System;
using System.Collections;
using System.Collections.Generic;

using LanvaVan.Utils;

namespace LanvaVan.Maths
{
	/// <summary>
	/// contains implementations of standard sorting algorithms
	/// </summary>
	public class Sort
	{
		/// <summary>
		/// quicksorts the array (via Array.Sort() method of the array itself)
		/// </summary>
		/// <param name="array"></param>
		static public void QuickSort(Array array)
		{
			// Array.Sort needs elements that implement IComparable; a null array is ignored.
			if (array != null)
				Array.Sort(array);
		}
		static public void QuickSort<T>(T[] array)
		{
			if (array != null)
				Array.Sort(array);
		}
		/// <summary>
		/// quicksorts an ArrayList (here it is implemented by myself)
		/// </summary>
		/// <param name="array"></param>
		static public void QuickSort(ref IList array)
		{
			if (array != null && array.Count > 0)
				Qsort(ref array, 0, array.Count-1);
		}
		/// <summary>
		/// sorts an array of XYPosition values using the XYPositionComparer
		/// </summary>
		/// <param name="array"></param>
		static public void QuickSort(ref XYPosition[] array)
		{
			if (array == null)
				return;
			// The order comes from XYPositionComparer instead of the elements' own comparison.
			Array.Sort(array, new XYPositionComparer());
		}
		/// <summary>
		/// quicksorts a generic list by it's elements
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="array"></param>
		static public void QuickSort<T>(ref List<T> list)
		{
			// The list must not be null, since this overload has no null check.
			list.Sort();
		}
		/// <summary>
		/// quicksorts a generic list by it's elements using the method IList.Sort(comparison)
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="array"></param>
		static public void QuickSort<T>(ref List<T> list, IComparer<T> comparer)
		{
			list.Sort(comparer);
		}
		/// <summary>
		/// quicksorts an ArrayList (here it is implemented by myself)
		/// </summary>
		/// <param name="array"></param>
		static public void QuickSort(ref IList array, ref IList arrayCoupled)
		{
			// Returns without sorting when either list is null or the coupled list is shorter than
			// array, so the caller gets no error when lengths do not match.
			if (array == null || arrayCoupled == null || arrayCoupled.Count < array.Count || array.Count == 0)
				return;
			Qsort(ref array, ref arrayCoupled, 0, array.Count - 1);
		}
		static public void QuickSort(ref IList<double> array, ref IList<double> arrayCoupled)
		{
			if (array == null || arrayCoupled == null || arrayCoupled.Count < array.Count)
				return;
			Qsort(ref array, ref arrayCoupled, 0, array.Count - 1);
		}
		static public void QuickSort(ref double[] array, ref double[] arrayCoupled)
		{
			if (array == null || arrayCoupled == null || arrayCoupled.Length < array.Length || array.Length == 0)
				return;
			Qsort(ref array, ref arrayCoupled, 0, array.Length - 1);
		}
		/// QuickSort specifialised for doubles only
		static private void Qsort(ref double[] array, int left, int right)
		{
			// Partitions by holes: the pivot is copied out of array[left], leaving that slot free,
			// and each move below fills the current hole and opens a new one on the other side.
			int l_hold = left;
			int r_hold = right;
			double pivot = array[left];

			while (left < right)		// walking pointers towards each other
			{
				while ((array[right] >= pivot) && (left < right))
					right--;			// walk down right pointer until you find a smaller value.
				if (left != right)		// move the number (small one) to the left and increment left.
				{ array[left] = array[right]; left++; }
				while ((array[left] <= pivot) && (left < right))
					left++;				// walk up left pointer until you find a null or larger value
				if (left != right)		// move the number (large one) to the right and increment right.
				{ array[right] = array[left]; right--; }
			}
			// The pointers have met at the last open hole, so every value to its left is below the
			// pivot and every value to its right is at least the pivot; the pivot is final here
			// and is left out of both recursive calls.
			array[left] = pivot;		// fill the value of the pivot into the middle's position
			int nouveau = left;			// store new middle
			left = l_hold;				// reset left and right variables
			right = r_hold;
			// Each side is sorted only if it holds at least one element, so recursion stops at
			// empty or single-element ranges.
			if (left < nouveau)			// recursively sort the left and right sides
				Qsort(ref array, left, nouveau-1);
			if (right > nouveau)
				Qsort(ref array, nouveau+1, right);
		}
		/// QuickSort specialised for doubles only
		static private void Qsort(ref IList array, int left, int right)
		{
			int l_hold = left;
			int r_hold = right;
			object pivotItem = array[left];
			double pivot = Convert.ToDouble(pivotItem);

			while (left < right)		// walking pointers towards each other
			{
				while ((Convert.ToDouble(array[right]) >= pivot) && (left < right))
					right--;			// walk down right pointer until you find a smaller value.
				if (left != right)		// move the number (small one) to the left and increment left.
				{ array[left] = array[right]; left++; }
				while ((Convert.ToDouble(array[left]) <= pivot) && (left < right))
					left++;				// walk up left pointer until you find a null or larger value
				if (left != right)		// move the number (large one) to the right and increment right.
				{ array[right] = array[left]; right--; }
			}
			array[left] = pivotItem;		// fill the value of the pivot into the middle's position
			int nouveau = left;			// store new middle
			left = l_hold;				// reset left and right variables
			right = r_hold;
			if (left < nouveau)			// recursively sort the left and right sides
				Qsort(ref array, left, nouveau-1);
			if (right > nouveau)
				Qsort(ref array, nouveau+1, right);
		}
		/// <summary>
		/// coupled quicksort for ArrayList. Accepts everything that implements IComparable as array element
		/// </summary>
		/// <param name="array"></param>
		/// <param name="arrayCoupled"></param>
		/// <param name="left"></param>
		/// <param name="right"></param>
		static private void Qsort(ref IList array, ref IList arrayCoupled, int left, int right)
		{
			// Every move in array is repeated at the same index in arrayCoupled, so pairs stay
			// matched; arrayCoupled must be at least as long as array, and its entries beyond
			// array.Count are never touched.
			int l_hold = left;
			int r_hold = right;
			object pivotItem = array[left];
			double pivot = Convert.ToDouble(pivotItem);
			// The coupled pivot must be saved too, because its slot is overwritten by the first
			// move just like the pivot's.
			object pivotCoupled = arrayCoupled[left];

			while (left < right)		// walking pointers towards each other
			{
				while ((Convert.ToDouble(array[right]) >= pivot) && (left < right))
					right--;			// walk down right pointer until you find a smaller value.
				if (left != right)		// move the number (small one) to the left and increment left.
				{ array[left] = array[right]; arrayCoupled[left] = arrayCoupled[right]; left++; }
				while ((Convert.ToDouble(array[left]) <= pivot) && (left < right))
					left++;				// walk up left pointer until you find a null or larger value
				if (left != right)		// move the number (large one) to the right and increment right.
				{ array[right] = array[left]; arrayCoupled[right] = arrayCoupled[left]; right--; }
			}
			array[left] = pivotItem;		// fill the value of the pivot into the middle's position
			// Puts the coupled partner into the pivot's final slot so the pair stays together.
			arrayCoupled[left] = pivotCoupled;
			int nouveau = left;			// store new middle
			left = l_hold;				// reset left and right variables
			right = r_hold;
			if (left < nouveau)			// recursively sort the left and right sides
				Qsort(ref array, ref arrayCoupled, left, nouveau-1);
			if (right > nouveau)
				Qsort(ref array, ref arrayCoupled, nouveau+1, right);
		}
		/// coupled quicksort for arrays of doubles
		static private void Qsort(ref IList<double> array, ref IList<double> arrayCoupled, int left, int right)
		{
			// Returns for lists of fewer than two elements before array[left] is read, so an empty
			// list does not index slot 0.
			if (array.Count < 2)
				return;
			int l_hold = left;
			int r_hold = right;
			double pivot = Convert.ToDouble(array[left]);
			double pivotCoupled = Convert.ToDouble(arrayCoupled[left]);
			
			while (left < right)		// walking pointers towards each other
			{
				while ((array[right] >= pivot) && (left < right))
					right--;			// walk down right pointer until you find a smaller value.
				if (left != right)		// move the number (small one) to the left and increment left.
				{ array[left] = array[right]; arrayCoupled[left] = arrayCoupled[right]; left++; }
				while ((array[left] <= pivot) && (left < right))
					left++;				// walk up left pointer until you find a null or larger value
				if (left != right)		// move the number (large one) to the right and increment right.
				{ array[right] = array[left]; arrayCoupled[right] = arrayCoupled[left]; right--; }
			}
			array[left] = pivot;		// fill the value of the pivot into the middle's position
			arrayCoupled[left] = pivotCoupled;
			int nouveau = left;			// store new middle
			left = l_hold;				// reset left and right variables
			right = r_hold;
			if (left < nouveau)			// recursively sort the left and right sides
				Qsort(ref array, ref arrayCoupled, left, nouveau-1);
			if (right > nouveau)
				Qsort(ref array, ref arrayCoupled, nouveau+1, right);
		}
		static private void Qsort(ref double[] array, ref double[] arrayCoupled, int left, int right)
		{
			int l_hold = left;
			int r_hold = right;
			double pivot = Convert.ToDouble(array[left]);
			double pivotCoupled = Convert.ToDouble(arrayCoupled[left]);

			while (left < right)		// walking pointers towards each other
			{
				while ((array[right] >= pivot) && (left < right))
					right--;			// walk down right pointer until you find a smaller value.
				if (left != right)		// move the number (small one) to the left and increment left.
				{ array[left] = array[right]; arrayCoupled[left] = arrayCoupled[right]; left++; }
				while ((array[left] <= pivot) && (left < right))
					left++;				// walk up left pointer until you find a null or larger value
				if (left != right)		// move the number (large one) to the right and increment right.
				{ array[right] = array[left]; arrayCoupled[right] = arrayCoupled[left]; right--; }
			}
			array[left] = pivot;		// fill the value of the pivot into the middle's position
			arrayCoupled[left] = pivotCoupled;
			int nouveau = left;			// store new middle
			left = l_hold;				// reset left and right variables
			right = r_hold;
			if (left < nouveau)			// recursively sort the left and right sides
				Qsort(ref array, ref arrayCoupled, left, nouveau-1);
			if (right > nouveau)
				Qsort(ref array, ref arrayCoupled, nouveau+1, right);
		}

		/// <summary>
		/// sorting an array of doubles using the ShellSort algorithm. This algorithm works his way
		/// passing through the data from the beginning to the end sime times, each time with a smaller 
		/// distance between the elements to check. When the distance is 1 elements to exactly the same 
		/// job as sorting with insertion sort. However, since this won't be done so many times, ShellSort 
		/// is quicker than insertion sort but not as quick as quicksort
		/// </summary>
		/// <param name="array">Array of doubles which is to be sorted</param>
		static public void ShellSort(ref IList<double> array, ref IList<double> coupled)
		{
			// Unlike the quicksort overloads, this requires both lists to have exactly the same
			// count; fewer than two elements need no sorting.
			if (array == null || coupled == null || coupled.Count != array.Count || coupled.Count < 2)
				return;
				
			double valuePresent, valueCoupled;
			// The step goes 3, then 1 (3/2), then 0, so there are exactly two passes. The final
			// pass with step 1 is a plain insertion sort, so the result is fully sorted whatever
			// the first step was.
			int distance = 3;// stepsize for considering array elements
			// while the distance between elements to check are greater than null  
			while (distance > 0)    
			{
				// all array elements are pased through at least once or several times
				for (int current = 0; current < array.Count; current++)
				{
					int prev = current;
					valuePresent = array[current];
					// The coupled value is held with the value being inserted, because both slots
					// are overwritten while larger elements shift up by one step.
					valueCoupled = coupled[current];
					// check the element with last element / sorted element in between dependend on the current step size
					for (; prev >= distance && array[prev - distance] > valuePresent; prev-=distance) 
					{   
						// swap the two elements
						array[prev] = array[prev - distance];
						// swap the corresponding coupled elements as well
						coupled[prev] = coupled[prev - distance];
					}
					// switching last element with the selected current element
					array[prev] = valuePresent;
					// Writes the coupled partner to the same index as its value, which keeps x/y
					// pairs matched.
					coupled[prev] = valueCoupled;
				}
				// find next step size by dividing by two as long as it doesnt equal zero
				if (distance/2 != 0)		
					distance /= 2;
				// all passed through once with distance one?, reached the end? -> exit while loop
				else if (distance == 1)
					distance = 0;
				// don't crash at the endless factory :)
				else 
					distance = 1;
			}
		}
		/// <summary>
		/// sorting an array of doubles using the ShellSort algorithm. This algorithm works his way
		/// passing through the data from the beginning to the end sime times, each time with a smaller 
		/// distance between the elements to check. When the distance is 1 elements to exactly the same 
		/// job as sorting with insertion sort. However, since this won't be done so many times, ShellSort 
		/// is quicker than insertion sort but not as quick as quicksort
		/// </summary>
		/// <param name="array">Array of doubles which is to be sorted</param>
		static public void ShellSort(ref double[] array)
		{
			// Empty and single-element arrays pass through both loops without any move, so only
			// null needs a guard.
			if (array == null)
				return;

			double valuePresent;
			int distance = 3;	// stepsize for considering array elements
			// while the distance between elements to check are greater than null  
			while (distance > 0)    
			{
				// all array elements are pased through at least once or several times
				for (int current = 0; current < array.Length; current++)
				{
					int prev = current;
					valuePresent = array[current];
					// check the element with last element / sorted element in between dependend on the current step size
					for (; prev >= distance && array[prev - distance] > valuePresent; prev-=distance) 
						// swap the two elements
						array[prev] = array[prev - distance];
					// switching last element with the selected current element
					array[prev] = valuePresent;
				}
				// find next step size by dividing by two as long as it doesnt equal zero
				if (distance>>1 != 0)		
					distance >>= 1;
				// all passed through once with distance one?, reached the end? -> exit while loop
				else if (distance == 1)
					distance = 0;
				// don't crash at the endless factory :)
				else 
					distance = 1;
			}
		}

		/// <summary>
		/// sorts an ArrayList using the HeapSort algorithm
		/// The items in the ArrayList have to apply to IComparable style boundaries (implement IComparable). The
		/// recommended way is to make use of the implementation of IComparable in Double.
		/// The HeapSort algorithm is not faster than QuickSort in the best case, but it is faster than QuickSort
		/// in the worst cases. However, when sorting intermediate, almost sorted items, an ArrayList shall yield
		/// better results with the QuickSort algo. Use HeapSort for totally worst cases.
		/// The HeapSort also performs better than QuickSort since the *average case* and the *worst case* 
		/// complexities are similar.
		/// </summary>
		/// <param name="array">ArrayList of items (has to have to 'IComparable' qualities)</param>
		static public void HeapSort(ref IList array, ref IList arrayCoupled)
		{
			// The coupled list must be at least as long as array; otherwise nothing is sorted and
			// no error is raised.
			if (array == null || arrayCoupled == null || arrayCoupled.Count < array.Count)
				return;

			int count = array.Count;
			// Builds the heap from the last index down to 0, so each sift works on subtrees that
			// are already heaps.
			int i = count-1;
			for (; i >= 0; i--)
				SiftDown(ref array, ref arrayCoupled, i, count-1);
			i = count - 1;
			// Each pass swaps the largest value at index 0 with the last unsorted slot, then
			// restores the heap over the shrunken range 0..i-1; the coupled list gets the same
			// swap.
			for (; i >= 1; i--)
			{
				object tmp = array[0];
				array[0] = array[i];
				array[i] = tmp;
				tmp = arrayCoupled[0];
				arrayCoupled[0] = arrayCoupled[i];
				arrayCoupled[i] = tmp;

				SiftDown(ref array, ref arrayCoupled, 0, i - 1);
			}
		}
		/// <summary>
		/// sorting function (heapsort). 
		/// </summary>
		/// <param name="array"></param>
		/// <param name="arrayCoupled"></param>
		static public void HeapSort(ref IList<double> array, ref IList<double> arrayCoupled)
		{
			if (array == null || arrayCoupled == null || arrayCoupled.Count < array.Count)
				return;
			
			int count = array.Count;
			int i = count-1;
			for (; i >= 0; i--)
				SiftDown(ref array, ref arrayCoupled, i, count-1);
			i = count - 1;
			for (; i >= 1; i--)
			{
				double tmp = array[0];
				array[0] = array[i];
				array[i] = tmp;
				tmp = arrayCoupled[0];
				arrayCoupled[0] = arrayCoupled[i];
				arrayCoupled[i] = tmp;

				SiftDown(ref array, ref arrayCoupled, 0, i - 1);
			}
		}

		/// <summary>
		/// executes heapsort on collection.
		/// </summary>
		/// <param name="array"></param>
		/// <param name="arrayCoupled"></param>
		static public void HeapSort_Collection(ref IList array, ref IList arraysCoupled)
		{
			if (array == null || arraysCoupled == null)
				return;
			// Removes the key list from the coupled collection so that it is swapped only once per
			// step; swapping it a second time as a coupled list would undo the move. This changes
			// the caller's collection.
			if (arraysCoupled.Contains(array))
				arraysCoupled.Remove(array);
			
			// Every list in arraysCoupled must hold at least array.Count items, since each one is
			// indexed with the same positions as array.
			int count = array.Count;
			int i = count-1;
			for (; i >= 0; i--)
				SiftDown_Collection(ref array, ref arraysCoupled, i, count-1);
			i = count - 1;
			for (; i >= 1; i--)
			{
				object tmp = array[0];
				array[0] = array[i];
				array[i] = tmp;
				// Each coupled list gets the same swap as the key list, so all series stay in
				// step.
				foreach (IList a in arraysCoupled)
				{
					tmp = a[0];
					a[0] = a[i];
					a[i] = tmp;
				}
				SiftDown_Collection(ref array, ref arraysCoupled, 0, i - 1);
			}
		}

		/// <summary>
		/// private function === helper function
		/// </summary>
		/// <param name="array"></param>
		/// <param name="arrayCoupled"></param>
		/// <param name="root"></param>
		/// <param name="bottom"></param>
		static private void SiftDown(
			ref IList<double> array,
			ref IList<double> arrayCoupled,
			int root, int bottom)
		{
			int maxChild;
			// In this layout the children of root are root*2 and root*2+1, and bottom is the last
			// index still in the heap.
			while (root * 2 <= bottom)
			{
				// When root*2 equals bottom, only one child lies inside the heap, so the second
				// child must not be read.
				if (root * 2 == bottom)
					maxChild = root * 2;
				else if (array[root * 2].CompareTo(array[(root * 2) + 1]) == 1) // root*2 is GREATER than root*2 + 1
					maxChild = root * 2;
				else 
					maxChild = (root * 2) + 1;
				// The checks test for exactly -1 and 1, which matches Double.CompareTo; a type
				// whose CompareTo returns other magnitudes would not be ordered by them.
				if (array[root].CompareTo(array[maxChild]) == -1)	// root is smaller than maxChild
				{
					double tmp = array[root];
					array[root] = array[maxChild];
					array[maxChild] = tmp;
					tmp = arrayCoupled[root];
					arrayCoupled[root] = arrayCoupled[maxChild];
					arrayCoupled[maxChild] = tmp;
					// The sift continues from the child's slot until the parent is no smaller than
					// its larger child, or no children remain.
					root = maxChild;
				}
				else 
					break;
			}			
		}
		/// <summary>
		/// private function === helper function
		/// </summary>
		/// <param name="array"></param>
		/// <param name="arrayCoupled"></param>
		/// <param name="root"></param>
		/// <param name="bottom"></param>
		static private void SiftDown(
			ref IList array,
			ref IList arrayCoupled,
			int root, int bottom)
		{
			int maxChild;
			while (root * 2 <= bottom)
			{
				if (root * 2 == bottom)
					maxChild = root * 2;
				else if ((array[root * 2] as IComparable).CompareTo(array[(root * 2) + 1] as IComparable) > 0) // root*2 is GREATER than root*2 + 1
					maxChild = root * 2;
				else 
					maxChild = (root * 2) + 1;
				if ((array[root] as IComparable).CompareTo(array[maxChild] as IComparable) < 0)	// root is smaller than maxChild
				{
					object tmp = array[root];
					array[root] = array[maxChild];
					array[maxChild] = tmp;
					tmp = arrayCoupled[root];
					arrayCoupled[root] = arrayCoupled[maxChild];
					arrayCoupled[maxChild] = tmp;
					root = maxChild;
				}
				else 
					break;
			}			
		}

		/// <summary>
		/// private function === helper function
		/// </summary>
		/// <param name="array"></param>
		/// <param name="arrayCoupled"></param>
		/// <param name="root"></param>
		/// <param name="bottom"></param>
		static private void SiftDown_Collection(
			ref IList array,
			ref IList arraysCoupled,
			int root,
			int bottom)
		{
			int maxChild;
			while (root*2 <= bottom) 
			{
				if (root*2 == bottom)
					maxChild = root*2;
				else if ((array[root*2] as IComparable).CompareTo(array[(root*2)+1] as IComparable) > 0) // root*2 is GREATER than root*2 + 1
					maxChild = root*2;
				else
					maxChild = (root*2) + 1;
				if ((array[root] as IComparable).CompareTo(array[maxChild] as IComparable) < 0) // root is smaller than maxChild
				{
					object tmp = array[root];
					array[root] = array[maxChild];
					array[maxChild] = tmp;
					// All coupled lists receive the same swap as the key list at every step of the
					// sift.
					foreach (IList a in arraysCoupled)
					{
						tmp = a[root];
						a[root] = a[maxChild];
						a[maxChild] = tmp;
					}
					root = maxChild;
				}
				else 
					break;
			}		
		}
	}
}
