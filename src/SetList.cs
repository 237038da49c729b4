using System;using System.Text;using System.Collections.Generic;using System.Collections;namespace RANGG_V10{public class SetList:Dictionary<int,Set>{}}
