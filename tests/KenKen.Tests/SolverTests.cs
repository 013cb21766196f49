/*
 * xUnit tests for KenKenSolver and Rule. Each test builds a solver around a new Board and loads
 * either the board's test data or a 6x6 region grid with its rules, then calls Solve. The tests
 * check the solution rows, that every rule is met, that rows and columns hold distinct values, the
 * exception messages, and the Trace output of Main. A theory checks Rule.Eval alone on a two-cell
 * region.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace KenKen.Tests
{
	// drives KenKenSolver as Window1 does: one solver with a new Board, letters upper-cased into
	// board.grid, the DataGrid's rules into board.rules, then Solve()
	public class SolverTests
	{
		// regions of a puzzle of our own, solved by rows (r + c) % 6 + 1
		static readonly string[] OwnGrid = { "aabbcd", "effgcd", "ehigjj", "khillm", "knnoom", "ppqqrr" };

		/// <summary>
		/// Builds a new array on each call, because one test overwrites rules[0]. As a check,
		/// region A covers cells (0,0) and (0,1), which hold 1 and 2 under (r + c) % 6 + 1, giving
		/// the sum 3.
		/// </summary>
		static Rule[] OwnRules()
		{
			return new[] { new Rule('A', 3, Rule.Op.plus), new Rule('B', 12, Rule.Op.times),
				new Rule('C', 11, Rule.Op.plus), new Rule('D', 5, Rule.Op.minus),
				new Rule('E', 6, Rule.Op.times), new Rule('F', 1, Rule.Op.minus),
				new Rule('G', 11, Rule.Op.plus), new Rule('H', 1, Rule.Op.minus),
				new Rule('I', 30, Rule.Op.times), new Rule('J', 2, Rule.Op.divide),
				new Rule('K', 9, Rule.Op.plus), new Rule('L', 2, Rule.Op.divide),
				new Rule('M', 12, Rule.Op.times), new Rule('N', 5, Rule.Op.minus),
				new Rule('O', 5, Rule.Op.plus), new Rule('P', 6, Rule.Op.times),
				new Rule('Q', 6, Rule.Op.times), new Rule('R', 9, Rule.Op.plus) };
		}

		/// <summary>
		/// Letters are upper-cased because the grid strings are lower case while every Rule uses an
		/// upper-case letter.
		/// </summary>
		static void Calculate(KenKenSolver solver, string[] grid, Rule[] rules)
		{
			for (int row = 0; row < 6; row++)
				for (int col = 0; col < 6; col++)
					solver.board.grid[row, col] = grid[row].ToUpper()[col];
			solver.board.rules = rules;
			solver.Solve();
		}

		static KenKenSolver NewSolver()
		{
			return new KenKenSolver { board = new Board() };
		}

		static readonly string[] TestDataSolution = { "4,1,2,6,5,3", "2,4,3,5,6,1", "3,2,5,4,1,6", "6,3,4,1,2,5", "1,5,6,3,4,2", "5,6,1,2,3,4" };

		/// <summary>
		/// Joins each row with commas so that a whole solution can be compared against a string
		/// array in one Assert.Equal.
		/// </summary>
		static string[] Rows(int[][] solution)
		{
			return solution.Select(r => string.Join(",", r)).ToArray();
		}

		[Fact]
		public void TestDataThenCalculateGivesItsSolution()
		{
			var solver = NewSolver();
			solver.board.FillTestData();
			solver.Solve();
			Assert.Equal(TestDataSolution, Rows(solver.solution));
		}

		[Fact]
		public void SecondCalculateKeepsTheSolutionAnd720Permutations()
		{
			var solver = NewSolver();
			solver.board.FillTestData();
			solver.Solve();
			solver.Solve();
			Assert.Equal(TestDataSolution, Rows(solver.solution));
			// 720 is 6!, the number of orderings of six values, so the count must stay the same
			// after Solve is called a second time.
			Assert.Equal(720, solver.permutations.Count);
		}

		[Fact]
		public void CalculateOwnPuzzleMeetsEveryRuleThenUnmeetableRuleGivesNoSolution()
		{
			var solver = NewSolver();
			var rules = OwnRules();
			Calculate(solver, OwnGrid, rules);
			var solution = solver.solution;
			Assert.NotNull(solution);
			// Every rule must evaluate true against the solution; the loop below then requires six
			// distinct values in each row and in each column.
			Assert.All(rules, r => Assert.True(r.Eval(solver.board, solution), "rule " + r.letter));
			for (int i = 0; i < 6; i++)
			{
				Assert.Equal(6, solution[i].Distinct().Count());
				Assert.Equal(6, solution.Select(r => r[i]).Distinct().Count());
			}

			// two cells of one row can't add up to 12
			rules[0] = new Rule('A', 12, Rule.Op.plus);
			Calculate(solver, OwnGrid, rules);
			Assert.Null(solver.solution);
		}

		[Fact]
		public void CalculateMessages()
		{
			// a solver that solved before keeps no solution once the next Calculate fails
			var solver = NewSolver();
			Calculate(solver, OwnGrid, OwnRules());
			// Skip(1) drops rule A, so the grid's letter A has no rule.
			var missing = Assert.Throws<Exception>(() => Calculate(solver, OwnGrid, OwnRules().Skip(1).ToArray()));
			Assert.Equal("Grid has letter missing from Rules", missing.Message);
			// The earlier solution is cleared, not kept, once the failing call throws.
			Assert.Null(solver.solution);

			// Region X is three cells of row 0, and its rule uses minus, which allows only two
			// cells.
			var grid = new[] { "xxxaaa", "aaaaaa", "aaaaaa", "aaaaaa", "aaaaaa", "aaaaaa" };
			var rules = new[] { new Rule('A', 1, Rule.Op.plus), new Rule('X', 1, Rule.Op.minus) };
			var minus = Assert.Throws<Exception>(() => Calculate(NewSolver(), grid, rules));
			Assert.Equal("Can't Minus more than two cells (X)", minus.Message);
		}

		[Fact]
		public void TimingHelperWritesSolutionAndTime()
		{
			var output = new StringWriter();
			var listener = new TextWriterTraceListener(output);
			Trace.Listeners.Add(listener);
			try
			{
				// Main reports through Trace, so the listener added above captures its output.
				KenKenSolver.Main();
			}
			finally
			{
				Trace.Listeners.Remove(listener);
			}
			listener.Flush();
			// Each solution row must appear with a comma before it and a newline after it.
			Assert.All(TestDataSolution, row => Assert.Contains("," + row + "\n", output.ToString()));
			Assert.Contains("time/ms: ", output.ToString());
		}

		[Theory]
		[InlineData(Rule.Op.plus, 8, 2, 6, true)]
		[InlineData(Rule.Op.plus, 8, 2, 5, false)]
		[InlineData(Rule.Op.times, 12, 2, 6, true)]
		[InlineData(Rule.Op.times, 12, 3, 6, false)]
		[InlineData(Rule.Op.minus, 4, 2, 6, true)]
		[InlineData(Rule.Op.minus, 4, 6, 2, true)]
		[InlineData(Rule.Op.minus, 4, 6, 3, false)]
		[InlineData(Rule.Op.divide, 3, 2, 6, true)]
		[InlineData(Rule.Op.divide, 3, 6, 2, true)]
		[InlineData(Rule.Op.divide, 3, 6, 3, false)]
		public void RuleEval(Rule.Op op, int value, int first, int second, bool expected)
		{
			var board = new Board();
			board.grid[0, 0] = 'X';
			board.grid[0, 1] = 'X';
			// A single row where only cells (0,0) and (0,1) belong to X; the order does not matter
			// for minus or divide, so both 6,2 and 2,6 meet minus 4.
			var rows = new[] { new[] { first, second, 0, 0, 0, 0 } };
			Assert.Equal(expected, new Rule('X', value, op).Eval(board, rows));
		}
	}
}
