// Replacement for the on-screen numeric keypad dialog the node uses, which no registry serves:
// a small working dialog with only what WeldNode calls (the constructor, Result, ShowDialog).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace KeyPad
{
    /// <summary>
    /// Numeric keypad for touch screens: digits, point, minus, backspace. OK closes it with
    /// DialogResult true and the typed text in Result; Cancel closes it with false.
    /// </summary>
    public class Keypad : Window
    {
        private readonly TextBlock display = new TextBlock();

        public string Result { get; private set; } = "";

        public Keypad(Window owner)
        {
            Owner = owner;
            Width = 240;
            Height = 281;
            Background = Brushes.WhiteSmoke;
            ShowInTaskbar = false;

            Grid grid = new Grid { Margin = new Thickness(4) };
            for (int r = 0; r < 6; r++) grid.RowDefinitions.Add(new RowDefinition());
            for (int c = 0; c < 3; c++) grid.ColumnDefinitions.Add(new ColumnDefinition());

            display.FontSize = 20;
            display.TextAlignment = TextAlignment.Right;
            display.VerticalAlignment = VerticalAlignment.Center;
            display.Margin = new Thickness(4);
            Place(grid, display, 0, 0, 3);

            // 7 8 9 / 4 5 6 / 1 2 3 / - 0 .
            string[] keys = { "7", "8", "9", "4", "5", "6", "1", "2", "3", "-", "0", "." };
            for (int i = 0; i < keys.Length; i++)
            {
                string key = keys[i];
                Place(grid, NewButton(key, () => Press(key)), 1 + i / 3, i % 3, 1);
            }
            Place(grid, NewButton("←", () => { if (Result.Length > 0) SetResult(Result.Substring(0, Result.Length - 1)); }), 5, 0, 1);
            Place(grid, NewButton("Cancel", () => DialogResult = false), 5, 1, 1);
            Place(grid, NewButton("OK", () => DialogResult = true), 5, 2, 1);

            Content = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = grid };
        }

        /// <summary>A digit is appended; the point only once; minus switches the sign in front.</summary>
        private void Press(string key)
        {
            if (key == "-")
                SetResult(Result.StartsWith("-") ? Result.Substring(1) : "-" + Result);
            else if (key == ".")
            {
                if (!Result.Contains(".")) SetResult(Result + key);
            }
            else
                SetResult(Result + key);
        }

        private void SetResult(string text)
        {
            Result = text;
            display.Text = text;
        }

        private static Button NewButton(string text, Action click)
        {
            Button button = new Button { Content = text, FontSize = 18, Margin = new Thickness(2) };
            button.Click += (s, e) => click();
            return button;
        }

        private static void Place(Grid grid, UIElement element, int row, int column, int columnSpan)
        {
            Grid.SetRow(element, row);
            Grid.SetColumn(element, column);
            Grid.SetColumnSpan(element, columnSpan);
            grid.Children.Add(element);
        }
    }
}
