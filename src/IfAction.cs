/*
 * Parses one IF action from a comma-separated entry of the form
 * RESULT,INSTRUCTION,PROPERTY,ACTOR,VALUE, such as true,SET,STATE,OWN,OPEN, and applies it when
 * the IF's condition outcome matches RESULT. Any parse failure is logged and leaves m_inited
 * false, so Run then returns false.
 */
using UnityEngine;

public class IfAction {
	
	//INSTRUCTION
	public const int INSTRUCTION_SET=0;
	//PROPERTY
	public const int PROPERTY_STATE=0;
	public const int PROPERTY_POSITION=1;
	public const int PROPERTY_LIFE=2;
	//compare
	public const int COMPARE_EQUAL=0;
	public const int COMPARE_BIGGER=1;
	public const int COMPARE_SMALLER=2;
	public const int COMPARE_DIFFERENT=3;
	
	
	private bool m_result;
	private int m_instruction;
	private Actor m_actor;
	private int m_property;
	private int m_compare;
	private string m_value;
	private bool m_inited;

	public IfAction(Actor _actor, string _data){
		string[] fragments=_data.Split(new char[]{','});
		// A first field equal to exactly "true" makes the action fire on passing conditions;
		// anything else makes it fire on failing ones.
		if(fragments.Length!=5){
		
			Debug.LogError("IfAction::Error parameters!=5. Number of parameters("+fragments.Length+")="+_data);
			return;
		}
		
		//parse result
		m_result=(fragments[0]=="true");
		
		//parse instruction
		m_instruction=-1;
		switch(fragments[1]){
		
			case ("SET"):
				m_instruction=INSTRUCTION_SET;
				break;
		}
		if(m_instruction==-1){
		
			Debug.LogError("IfAction::Instruction not found("+fragments[1]+")");
			return;	
		}
		
		//parse type
		m_property=-1;
		
		switch(fragments[2]){
			case ("STATE"):
				m_property=PROPERTY_STATE;
				break;
				
			case("POSITION"):
				m_property=PROPERTY_POSITION;
				break;
				
			case("LIFE"):
				m_property=PROPERTY_LIFE;
				break;	
		}
		if(m_property==-1){
			
			Debug.LogError("IfAction::Property not found("+fragments[2]+")");
			return;	
		}
		
		//specify actor
		if(fragments[3]=="OWN"){
			
			m_actor=_actor;
		}else{
		
			// The actor is looked up once here, so it must already exist on the game board when
			// the IF is first parsed.
			m_actor=WorldEngine.Instance.MyGameBoard.GetActor(fragments[3]);
		}
		if(m_actor==null){
		
			Debug.LogError("IfAction::Error no actor found("+fragments[3]+")");
			return;
		}
		
		//at least no parse error was found
		m_value=fragments[4];
		m_inited=true;
	}
	
	
	public void Destroy(){
	
		//Destroy the local instances
		m_actor=null;
	}
	
	public bool Run(bool _condition){
		
		//do nothing if info is not correct
		if(!m_inited){
		
			return false;
		}
		
		//skip
		if(m_actor==null){
		
			return false;
		}
		
		//check condition
		if(m_result!=_condition){
		
			return false;
		}
		
		//all ready to run, we need to take care to scan all the options
		switch(m_instruction){
		
			case (INSTRUCTION_SET):
			
				switch(m_property){
				
					case(PROPERTY_STATE):
						// Only a real state change returns true; POSITION and LIFE are accepted
						// when parsing but change nothing here and return false.
						if(m_actor.StateName!=m_value){
							m_actor.ChangeState(m_value);
							return true;
						}
						break;
						
					case(PROPERTY_POSITION):
					
						break;
						
					case(PROPERTY_LIFE):
					
						break;
				}
				break;
		}
		return false;
	}
	
}
