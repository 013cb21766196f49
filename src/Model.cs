using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace KenKen
{
	// each cell in a board is associated with a letter (specified in Rule constraints);
	// cell (0,0) is the upper left, (5,5) is the lower right

	public class Rule
	{
		public char letter { get; set; } // letter associated with cell, eg 'f' for cell [0,1]
		public int value { get; set; } // number that results from applying operator to values of cells with the letter 'letter'
		public Op op { get; set; }	// one of +,-,*,/ applied to cells marked with 'letter'
		public enum Op { plus, minus, times, divide }
		
		// CONSTRUCTOR
		public Rule(char l, int v, Op o)
		{
			letter = l;
			value = v;
			op = o;
		}

		public Rule() { }

		// values: count values in cells marked with letter, determine if 
		// they match rule constraint: value= (op applied to cells)?
		public bool Eval(Board board, int[][] rows)
		{
			// get list of (grid) cells associated with this rule
			var rulecells = new List<int>();
			for (var row = 0; row < rows.Length; row++)
			{
				for (var col = 0; col < 6; col++)
				{
					if (board.grid[row, col] == this.letter)
					{
						rulecells.Add(rows[row][col]);
					}
				}
			}
			Debug.Assert(rulecells.Count > 0);
			// compare rule result (value) with rule operator (op) applied to rulecells
			switch (op)
			{
				case Op.plus:
					return rulecells.Sum() == value;
				case Op.times:
					return rulecells.Aggregate(1, (x, y) => x * y) == value;
				case Op.minus:
				 	// Minus and divide are defined for two cells only; a one-cell region would
				 	// fail on rulecells[1].
				 	if (rulecells.Count > 2)
						throw new Exception("Can't Minus more than two cells (" + letter + ")");
					// Order of the two cells does not matter: 5 and 2 satisfy a rule of 3 either
					// way.
					return (rulecells[0] - rulecells[1]) == value || (rulecells[1] - rulecells[0]) == value;
				case Op.divide:
					if (rulecells.Count > 2)
						throw new Exception("Can't Divide more than two cells (" + letter + ")");
					// Checked by multiplying to avoid integer division: for value 3, the pair 2
					// and 6 passes since 2*3 == 6.
					return (rulecells[0] * value) == rulecells[1] || (rulecells[1] * value) == rulecells[0];
				default:
					Debug.Assert(false);
					return false;
			}
		}
		
	}

	// represents an empty board with the cells in grid empty
	public class Board
	{
		public Rule[] rules;
		
		// c      1 2 3 4 5 6 
		// r     ------------
		// o 1  |A A B B B C|
		// w 2  |A D D D E C|
		// s 3  |F F D G H H|
		// &    |I I J G K K|
		// ld 5 |L L J J J M|
		//    6 |L L N N N M|
		public void FillTestData()
		{
			// fill grid with letters of regions of puzzle

			grid = new char[,]{ {'A','A','B','B','B','C'},
								{'A','D','D','D','E','C'},
								{'F','F','D','G','H','H'},
								{'I','I','J','G','K','K'},
								{'L','L','J','J','J','M'},
								{'L','L','N','N','N','M'}};
			// fill rules with constraints
			rules = new Rule[]{new Rule('A',8 , Rule.Op.times),
								new Rule('B',13, Rule.Op.plus),	
								new Rule('C', 3, Rule.Op.divide),	
								new Rule('D',17, Rule.Op.plus),
								new Rule('E', 6, Rule.Op.plus),
								new Rule('F', 1, Rule.Op.minus),
								new Rule('G', 3, Rule.Op.minus),
								new Rule('H', 7, Rule.Op.plus),
								new Rule('I', 9, Rule.Op.plus),
								new Rule('J',17, Rule.Op.plus),
								new Rule('K', 3, Rule.Op.minus),
								new Rule('L',17, Rule.Op.plus),
								new Rule('M', 2, Rule.Op.divide),
								new Rule('N', 6, Rule.Op.plus),
			};
		}

		// board with that rules contain every letter in grid
		public bool Validate()
		{
			for (var row = 0; row < 6; row++)
			{
				for (var col = 0; col < 6; col++)
				{
					// rules must be set first, or this throws.
					if (!rules.Any(r => r.letter == grid[row, col]))
						return false;
				}
			}
			return true;
		}

		// one letter for each cell in this board
		public char[,] grid = new char[6, 6];

	}


	// ==================================================================================================
	// ==================================================================================================
	public class KenKenSolver
	{
		public Board board;
		public int[][] solution;

		// counter helper
		public static void Main()
		{
			var timer = new Stopwatch();
			timer.Start();

			var solver = new KenKenSolver();
			solver.ReadGrids();
			solver.Solve();

			timer.Stop();
			Debug.WriteLine("time/ms: " + timer.ElapsedMilliseconds);
		}

		// INIT
		void ReadGrids()
		{
			board = new Board();
			board.FillTestData();
		}


		// ==========================================SOLVER=================================================
		// try to solve puzzle: the solution found (or null) is stored in solution, so GUI can display it.
		public void Solve()
		{
			solution = null;  // prepare for new solution, before any check below can throw
			if (!board.Validate())
				throw new Exception("Grid has letter missing from Rules"); // check grid is consistent with rules

			// create permutations of each row
			AnalyseRules();
			CreateRowPermutations();

			// try recursive permutation generation.
			TryRowSolution(new int[][] { });

			Debug.WriteLine((solution == null ? "No solution" 
				: solution.Aggregate("", (s, r) => s + r.Aggregate("", (ss, c) => ss + "," + c) + "\n")));

		}

		public List<int[]> permutations = new List<int[]>();
		public List<Rule>[] rulesByRow = new List<Rule>[6];	// rules associated with each row

		// member var, so both solver and checker can use this list		
		private void CreateRowPermutations()
		{
			// Produces all 6! = 720 orderings of 1..6; each is a candidate row, so each row
			// already has distinct digits. Emptied first, so a second Solve doesn't add them again.
			permutations.Clear();
			Permute(new int[] { }, new[] { 1, 2, 3, 4, 5, 6 });
		}

		// TRUE RECURSION 1: Computes all possible permutations of the items in "right"
		// and adds them to the global list of permutations.
		// This uses the standard approach to computing permutations.
		// We played a bit with constructing left so sequences are added to permutations in sorted order:
		// makes it easier to debug or view output in Window1

		void Permute(IEnumerable<int> left, IEnumerable<int> right)
		{
			// done when there is a 6-cell sequence, store in List
			if (left.Count() == 6)
			{
				permutations.Add(left.ToArray());
			}
			else
			{
				// for each item in 'right', this method is called with a variation:
				// all the remaining items are recursively permuted
				for (var i = 0; i < right.Count(); i++)
					Permute(left.Concat(new[] { right.ElementAt(i) }).ToArray(),
							right.Where((val, index) => index != i).ToArray());
				//             current row...        all items(numbers) except current item (see lambda: index != i)
			}
		}


		// bind each rule to the last grid row that contains its letter
		// solver consults rulesByRow to see if a solution is valid
		void AnalyseRules()
		{
			// Scanning from the bottom row up, the first row where a letter is seen is its lowest
			// row, and removing it from unusedLetters keeps the rule out of higher rows. For the
			// test grid, D spans rows 1-2 and is checked at row 2.
			var unusedLetters = board.rules.Select(r => r.letter).ToList();
			for (var row = 5; row >= 0; row--)
			{
				rulesByRow[row] = new List<Rule>();

				for (var col = 0; col < 6; col++)
				{
					if (unusedLetters.Contains(board.grid[row, col]))
					{
						// First throws if the letter has no rule; Validate runs before this and
						// rules that out.
						var rule = board.rules.First(r => r.letter == board.grid[row, col]);
						rulesByRow[row].Add(rule);
						unusedLetters.Remove(rule.letter);
					}
				}
			}
		}

		// TRUE RECURSION 2: try each existing permutation at the next empty row
		bool TryRowSolution(int[][] rows)
		{
			// Six rows that passed every check form a full solution; returning true stops the
			// search at the first one found.
			if (rows.Count() == 6)
			{
				solution = rows.ToArray();
				return true;
			}
			else
			{
				int currentRowIndex = rows.Count();
				foreach (var p in permutations)
				{
					// Column uniqueness is checked first because it is cheap and prunes most of
					// the 720 permutations.
					if (IsValid(rows, p))
					{ 
						// make a new grid with p added to rows for current row..
						int[][] newgrid = rows.Concat(new[] { p }).ToArray();
						// Only rules whose lowest row is this one are evaluated, so each region is
						// tested once, when all its cells are filled.
						if (rulesByRow[currentRowIndex].All(r => r.Eval(board, newgrid)))
 							if (TryRowSolution(newgrid)) 
								return true;
					}
				}
				return false;
			}
		}

		// T if p cells consistent with prior rows re uniqueness
		static bool IsValid(int[][] rows, int[] nextRow)
		{
			// Compares each column of the new row against the same column of all earlier rows;
			// rows are already permutations, so uniqueness within a row needs no check.
			for (int i=0; i<6; i++)
			{
				for (int r = 0; r < rows.Count(); r++)
				{
					if (nextRow[i] == rows[r][i]) return false;
				}
			}
			return true;
		}

	}
}
