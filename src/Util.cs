namespace PimsReporting
{
    using System;

	public class Util
	{
		/// <summary>
		/// Parses text such as "1,2;3,4" with major ';' and minor ',' into {{1,2},{3,4}}.
		/// </summary>
		public static int[][] ConvertTo2D(string subject, char majorParse, char minorParse)
		{
			// Adds a trailing separator, so the row count is the number of major separators
			// whether or not the text ends with one.
			if (!subject.EndsWith(majorParse.ToString()))
				subject += majorParse.ToString();

			int countMajor = 0;
			int index = -1;
			while ((index = subject.IndexOf(majorParse, index + 1)) != -1)
			{
				countMajor++;
			}

			int[][] retVal;
			retVal = new int[countMajor][];
						
			// Empty pieces are removed, so doubled separators are counted above but yield no
			// piece, which can push the loop past the end of the array.
			string[] parse1Ray = subject.Split(new char[] { majorParse }, StringSplitOptions.RemoveEmptyEntries);
	
			for (int i = 0; i < countMajor; i++)
			{
				retVal[i] = new int[2];
				string[] parse2Ray = parse1Ray[i].Split(minorParse);
				// Each piece needs at least two parts that Int32.Parse accepts, or it throws; any
				// parts after the second are ignored.
				retVal[i][0] = Int32.Parse(parse2Ray[0]);
				retVal[i][1] = Int32.Parse(parse2Ray[1]);
			}

			return retVal;
		}

		public static string Wrap(string start, string end, string target)
		{
			return start + target + end;
		}

		public static string Wrap(string wrapper, string target)
		{
			return wrapper + target + wrapper;
		}
	}
}
