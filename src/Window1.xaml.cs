using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace KenKen
{
	/// <summary>
	/// Interaction logic for Window1.xaml
	/// </summary>
	public partial class Window1 : Window
	{
		KenKenSolver solver = new KenKenSolver();
		// list of rules displayed in DataGrid
		ObservableCollection<Rule> rules;

		// store TextBoxes where the user enters grid letters, so we can read them later
		TextBox[,] textboxes = new TextBox[6, 6];
			
		/// <summary>
		/// Cells are created in code rather than XAML so each TextBox can be kept in textboxes[row,
		/// col] and read back by position.
		/// </summary>
		public Window1()
		{
			InitializeComponent();                  // make window visible with empty grid (made in XAML)
			solver.board = new Board();
			// Starts with one blank rule so the DataGrid shows an editable row; the blank letter
			// matches no grid cell.
			rules = new ObservableCollection<Rule>(new Rule[] { new Rule(' ', 0, Rule.Op.plus) });
			RulesGrid.ItemsSource = rules;

			// put TextBox controls in BoardGrid, store in TextBoxes[,]
			for (int row = 0; row < 6; row++)
			{
				for (int col = 0; col < 6; col++)
				{
					var textbox = new TextBox();
					textbox.FontSize = 24;
					textbox.TextAlignment = TextAlignment.Center;
					// One character per cell, since a region is named by a single letter.
					textbox.MaxLength = 1;
					Grid.SetColumn(textbox, col);
					Grid.SetRow(textbox, row);
					BoardGrid.Children.Add(textbox);
					textboxes[row, col] = textbox;
				}
			}
		}

		// CALCULATE PRESSED:
		private void calculate_Click(object sender, RoutedEventArgs e)
		{
			// read letters from user into board.grid, convert through UpperCase
			for (int row = 0; row < 6; row++)
			{
				for (int col = 0; col < 6; col++)
				{
					string s = textboxes[row, col].Text.ToUpper();
					// An empty box compares below "A", so blank cells are rejected here too,
					// before s[0] is read.
					if (s.CompareTo("A") < 0 || s.CompareTo("Z") > 0)
					{   // alert about bad cell contents:
						MessageBox.Show("Grid must contain letters between A and Z");
						return;
					}
					solver.board.grid[row, col] = s[0];
				}
			}
			// read rules from user
			solver.board.rules = rules.ToArray();

			// call solver algorithm
			try
			{
				// Solve throws when a grid letter has no rule, or when a minus or divide region
				// has more than two cells; the message is shown and the output label is still
				// refreshed below.
				solver.Solve();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}

			if (solver.solution == null)
			{
				output.Content = "No solution";
			}
			else{
				// display output list of lists of ints (produced by solver) in the output label
			output.Content = solver.solution.Aggregate("",(s,r) => s+r.Aggregate("",( ss,c) => ss+","+c)+"\n");
			}
		}

		// TEST DATA PRESSED
		private void Test_Click(object sender, RoutedEventArgs e)
		{
			// fill grid and rules with test data
			solver.board.FillTestData(); 

			// rule data as ObservableCollection<Rule>
			rules = new ObservableCollection<Rule>(solver.board.rules);
			// The DataGrid is rebound because rules now refers to a new collection built from the
			// test data.
			RulesGrid.ItemsSource = rules;
			// cell letters data
			for (int row = 0; row < 6; row++)
			{
				for (int col = 0; col < 6; col++)
				{
					textboxes[row, col].Text = solver.board.grid[row, col] + "";
				}
			}
		}

		private void Clear_Click(object sender, RoutedEventArgs e)
		{
			for (int row = 0; row < 6; row++)
			{
				for (int col = 0; col < 6; col++)
				{
					textboxes[row, col].Text = "";
				}
			}
			// Only the rules list is emptied; solver.board keeps its last grid until Calculate
			// reads the boxes again.
			rules.Clear();
		}
		
	}

}
