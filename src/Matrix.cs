using System;using System.Text;using System.Collections.Generic;using System.Collections;namespace RANGG_V10{public class Matrix{public int Width;public int Height;public int[,] Values;}}
