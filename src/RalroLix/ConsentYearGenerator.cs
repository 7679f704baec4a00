/*
 * Fills the list with year labels: the template shows the current year, and clones below it count
 * down toward 1950, capped at 100 extra entries.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace RalroLix
{
	public class ConsentYearGenerator : MonoBehaviour {

		[SerializeField]
		Text 	_textObject;

		int 	_from = 1950;
	
		void Awake () 
		{
			int year = DateTime.Now.Year;
			_textObject.text = year.ToString();
			_textObject.name = "year " + year.ToString();

			int count = 0;
			for (int i=year-1; i >= _from; i-- )
			{
				count ++;
				if (count > 100)
					break;

				var go = Instantiate(_textObject.gameObject, transform );
				go.name = "year " + i.ToString();
				go.GetComponent<Text>().text = i.ToString();
			}
		}
	}

}
