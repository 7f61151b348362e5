using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

namespace LanvaVan.Maths
{
    /// <summary>
    /// This class is for splitting up a dataset into the sections when the abscissa is
    /// increasing in values and those sections where it is decreasing.
    /// There is an assumption that the peak will be made up of these two sections
    /// and possibly dataset values at the top of the peak where there is no
    /// increase and no decrease in the abscissa.
    /// All decreasing sections will be returned with the abscissa values increasing.
    /// All dataset values where the abscissa is either increasing or is the same 
    /// as the previous value will be added to an increasing section.
    /// All dataset values where the abscissa is either decreasing or the same as 
    /// the previous value will be added to a decreasing section.
    /// </summary>
    [Serializable]
    public class ForwardReverseDataset 
    {
        /// <summary>
        /// Sections need more than this many points to be kept, so a turn of three points or fewer
        /// is dropped.
        /// </summary>
        private const int MINIMUM_SET_SIZE = 3;

        public IList<double> Abscissa;
        public IList<double> Ordinate;
        public Direction Direction;
        public int StartIndex = -1;
        public int Index = -1;

        public ForwardReverseDataset(Direction direction) : this ()
        {
            Direction = direction;
        }

        public ForwardReverseDataset ()
        {
		    Abscissa = new List<double>();
	        Ordinate = new List<double>();
        }

        public static List<ForwardReverseDataset> SplitData (IList abscissaList, IList ordinateList)
        {
	        List<ForwardReverseDataset> sets = new List<ForwardReverseDataset>();
	        int count = Math.Min(abscissaList.Count, ordinateList.Count);
	        int setIndex = -1;
	        if (count < 2) 
	        {
		        return sets;
	        }

	        ForwardReverseDataset set = new ForwardReverseDataset ();
	        set.Index = ++setIndex;
	        set.StartIndex = 0;
	        // Direction comes from the first two points only; equal values start a Reverse
	        // section.
	        if (Convert.ToDouble(abscissaList[1]) > Convert.ToDouble(abscissaList[0])) 
	        {
		        set.Direction = Direction.Forward;
	        } 
	        else 
	        {
		        set.Direction = Direction.Reverse;
	        }
	        set.Abscissa.Add ( Convert.ToDouble (abscissaList [0]) );
	        set.Ordinate.Add ( Convert.ToDouble (ordinateList [0]) );
	        set.Abscissa.Add ( Convert.ToDouble (abscissaList [1]));
	        set.Ordinate.Add ( Convert.ToDouble (ordinateList [1]) );
	        double lastAbscissaValue = Convert.ToDouble(abscissaList[1]);
	        int lastIndex = 1;

	        for (int i = 2; i < count; i++) 
	        {
		        double abscissaValue = Convert.ToDouble(abscissaList[i]);
		        // A NaN abscissa is skipped without updating the last value, so the next
		        // comparison uses the last real value.
		        if (double.IsNaN(abscissaValue)) 
		        {
			        continue;
		        }
		        if (set.Direction == Direction.Forward) 
		        { 
			        if (abscissaValue >= lastAbscissaValue) 
			        {
				        set.Abscissa.Add (abscissaValue);
                        set.Ordinate.Add (Convert.ToDouble(ordinateList[i]));
			        } 
			        else 
			        {	
				        if (set.Abscissa.Count > MINIMUM_SET_SIZE) 
				        {
					        sets.Add (set);
					        // The index only advances for a kept section, so a dropped short
					        // section's index is reused by the next one.
					        setIndex++;
				        }
  				        set = new ForwardReverseDataset (Direction.Reverse);
                        set.Index = setIndex;
				        // Each new section starts with the turning point, so neighbouring sections
				        // share it. For x = 0,1,2,3,2,1,0 this gives [0,1,2,3] and [3,2,1,0], the
				        // latter returned as [0,1,2,3].
				        set.StartIndex = lastIndex;
				        // Insert end value from previous set
                        set.Abscissa.Add (lastAbscissaValue);
                        set.Ordinate.Add (Convert.ToDouble(ordinateList[lastIndex]));
				        set.Abscissa.Add (abscissaValue);
				        set.Ordinate.Add (Convert.ToDouble(ordinateList[i]));
			        }
		        } 
		        else 
		        {
			        // The reverse case
			        if (abscissaValue <= lastAbscissaValue) 
			        {
				        set.Abscissa.Add (abscissaValue);
				        set.Ordinate.Add (Convert.ToDouble(ordinateList[i]));
			        } 
			        else 
			        {
				        if (set.Abscissa.Count > MINIMUM_SET_SIZE) 
				        {
					        // Reverse sections are sorted before storing, so every returned
					        // section has ascending abscissa.
					        SortDataIncreasing (ref set.Abscissa, ref set.Ordinate);
					        sets.Add (set);
					        ++setIndex;
				        }
				        set = new ForwardReverseDataset (Direction.Forward);
			            set.Index = setIndex;
				        set.StartIndex = lastIndex;
     				        // Insert end value from previous set
                        set.Abscissa.Add (lastAbscissaValue);
                        set.Ordinate.Add (Convert.ToDouble(ordinateList[lastIndex]));
				        set.Abscissa.Add (abscissaValue);
				        set.Ordinate.Add (Convert.ToDouble(ordinateList[i]));
			        }
		        }
		        lastAbscissaValue = abscissaValue;
		        lastIndex = i;
	        }
	        // The final section is never closed by a turn, so it is checked and sorted here.
	        if (set.Abscissa.Count > MINIMUM_SET_SIZE) 
	        {
		        if (set.Direction == Direction.Reverse)
		        {
			        SortDataIncreasing (ref set.Abscissa, ref set.Ordinate);
		        }
		        sets.Add (set);
	        }
	        return sets;
        }

        public static void SortDataIncreasing(ref IList<double> abscissaList, ref IList<double> ordinateList)
        {
            // Ordinate values are to be adjusted too.
            if (abscissaList.Count < 2)
            {
                return;
            }
            IList abscissaIList = abscissaList as IList;
            IList ordinateIList = ordinateList as IList;
            // Lists of more than 2048 values use heap sort, smaller ones quick sort.
            if (abscissaList.Count > 2048)
            {
                Sort.HeapSort(ref abscissaIList, ref ordinateIList);
            }
            else
            {
                Sort.QuickSort(ref abscissaIList, ref ordinateIList);
            }
        }

        /// <summary>
        /// Merges the outer datasets.
        /// </summary>
        /// <returns><c>true</c>, if datasets were merged, <c>false</c> otherwise.</returns>
        /// <param name="datasets">Datasets.</param>
        /// <param name="percentage">If set to 0, the datasets will only be joined if they perfectly overlap.</param>
        public static bool MergeOuterDatasets(List<ForwardReverseDataset> datasets, double percentage)
        {
            // The count check comes first, so First and Last never run on an empty list.
            if (datasets.Count <= 1 || datasets.First().Direction != datasets.Last().Direction)
                return false;

            if(datasets.First().Direction == Direction.Forward){

                var xOverlap = datasets.First().Abscissa.First() - datasets.Last().Abscissa.Last();
                var maxXWidth = datasets.Max(d => d.Abscissa.Max()) - datasets.Min(d => d.Abscissa.Min());
                // The gap must be from 0 up to percentage times the full x range. With x from 0 to
                // 10 and 0.05, gaps up to 0.5 merge.
                if (xOverlap < 0 || xOverlap > percentage * maxXWidth)
                    return false;

                var yOverlap = Math.Abs(datasets.First().Ordinate.First() - datasets.Last().Ordinate.Last());
                var maxYWidth = datasets.Max(d => d.Ordinate.Max()) - datasets.Min(d => d.Ordinate.Min());
                // The ordinate gap is absolute and uses the full ordinate range in the same way.
                if (yOverlap > percentage * maxYWidth)
                    return false;

                // The last section ends below where the first starts, so it is placed in front to
                // keep x rising.
                datasets.First().Abscissa = datasets.Last().Abscissa.Concat(datasets.First().Abscissa).ToList();
                datasets.First().Ordinate = datasets.Last().Ordinate.Concat(datasets.First().Ordinate).ToList();
            }

            else
            {
                // Both reverse sections are ascending here, so the last one's lowest x must lie at
                // or above the first one's highest x.
                var xOverlap = datasets.Last().Abscissa.First() - datasets.First().Abscissa.Last();
                var maxXWidth = datasets.Max(d => d.Abscissa.Max()) - datasets.Min(d => d.Abscissa.Min());
                if (xOverlap < 0 || xOverlap > percentage * maxXWidth)
                    return false;

                var yOverlap = Math.Abs(datasets.Last().Ordinate.First() - datasets.First().Ordinate.Last());
                var maxYWidth = datasets.Max(d => d.Ordinate.Max()) - datasets.Min(d => d.Ordinate.Min());
                if (yOverlap > percentage * maxYWidth)
                    return false;

                datasets.First().Abscissa = datasets.First().Abscissa.Concat(datasets.Last().Abscissa).ToList();
                datasets.First().Ordinate = datasets.First().Ordinate.Concat(datasets.Last().Ordinate).ToList();
            }

            // The first section keeps its Index and StartIndex after taking in the last one.
            datasets.RemoveAt(datasets.Count - 1);
            return true;
        }
    }
}
