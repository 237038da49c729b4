using System;using System.Text;using System.Collections.Generic;using System.Collections;namespace RANGG_V10{public class Cell{public int X;public int Y;public int Value;}}
